Shader "UISystem/HUDShader" {
	Properties { _MainTex ("Texture", 2D) = "white" {} }
	SubShader {
		Tags { "Queue" = "Overlay" }
		Pass {
			Blend SrcAlpha OneMinusSrcAlpha
			ZWrite Off Cull Off Lighting Off
			BindChannels { Bind "Vertex", vertex Bind "TexCoord", texcoord Bind "Color", color }
			SetTexture [_MainTex] { combine texture * primary }
		}
	}
}
