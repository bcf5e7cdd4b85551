/*
 * Holds controls that share one texture and draws them as a single mesh in front of the main
 * camera. Adding or removing controls sets a dirty flag. On its first call, Update creates the
 * GameObject, mesh and material. Every Update then updates the visible controls, rebuilds the mesh
 * only when the flag is set, and finally places and scales the object to fill the camera view.
 * Shutdown removes all controls and destroys what was created.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using Array = UnityScript.Lang.Array;

[System.Serializable]
public class UISystemControlGroup : object
{
	/// <summary>
	/// The resource path of the texture, which is also used in the GameObject name. A name starting
	/// with "__custom" takes its texture from the first control instead.
	/// </summary>
	private string m_TextureName;
	
	/// <summary>
	/// Created in LoadMaterial. It stays null when the shader or the texture fails to load.
	/// </summary>
	private Material m_Material;
	
	// Elements contained in this mesh/control
	private Array m_Controls;

	/// <summary>
	/// Starts true so that the first Update builds the mesh. Only BuildMesh clears it.
	/// </summary>
	private bool m_ContentsChanged;

	/// <summary>
	/// Stays null until the first Update. Its null check is what triggers InitGameObjects.
	/// </summary>
	private GameObject m_GameObject;

	private Mesh m_Mesh;

	public UISystemControlGroup( string TexName) : base()
	{
		m_Controls = new Array();
		m_ContentsChanged = true;

		// An invalid name is only logged, and construction continues.
		if ((TexName == null) || (TexName == String.Empty)) Debug.LogError("Invalid material name.");

		m_TextureName = TexName;
	}

	public virtual string GetTextureName()
	{
		return m_TextureName;
	}

	public virtual void  AddControl( UIControl el)
	{
		// Duplicates are not checked, so adding the same control twice puts two quads in the mesh.
		if (!RuntimeServices.EqualityOperator(el, null))
		{
			m_Controls.Add(el);
			NotifyContentsChanged();
		}
		else
		{
			Debug.LogError("UISystemMesh.Add: Attempting to add a null element");
		}

	}

	public virtual bool RemoveControl( UIControl el)
	{
		int count = m_Controls.length;
		int i = 0;
		UIControl element = default(UIControl);
		while (i < count)
		{
			// Only the first match is removed, after its OnRemove runs. The method returns false
			// when the control is absent.
			if (RuntimeServices.EqualityOperator(m_Controls[i], el))
			{
				NotifyContentsChanged();
				element = (m_Controls[i] as UIControl);
				element.OnRemove();
				m_Controls.RemoveAt(i);
				return true;
			}
			i++;
		}
		return false;
	}

	public virtual bool IsControlAdded( UIControl el)
	{
		int count = m_Controls.length;
		int i = 0;
		while (i < count)
		{
			if (RuntimeServices.EqualityOperator(m_Controls[i], el))
			{
				return true;
			}
			i++;
		}
		return false;
	}

	public virtual void RemoveAllControls()
	{
		int count = m_Controls.length;
		for (int i = 0; i < count; i++)
		{
			UIControl element = (m_Controls[i] as UIControl);
			// OnRemove runs for every control before the list is replaced.
			element.OnRemove();
		}
		m_Controls = new Array();
		NotifyContentsChanged();
	}

	public virtual UIControl GetControlByName(string name )
	{
		int i = 0;
		UIControl element = default(UIControl);
		for (; i < m_Controls.length; i++)
		{
			element = (m_Controls[i] as UIControl);
			// The first control with a matching name is returned. Null is returned when none
			// matches.
			if( element.GetName() == name )
			{
				return element;
			}
		}
		return null;
	}

	public virtual bool IsEmpty()
	{
		return (m_Controls.length == 0);
	}

	public virtual void  Update()
	{
		// Creation waits until here, so a "__custom" group takes its texture from whichever
		// control is first at this moment.
		if (m_GameObject == null) //first time, create stuff
		{
			InitGameObjects();
		}
		int count = m_Controls.length;
		for (int i = 0; i < count; i++)
		{
			UIControl element = (m_Controls[i] as UIControl);

			if (element.IsVisible())
			{
					element.Update();
			}
		}
		// Per-control updates alone never rebuild the mesh. Changes in a control's rect, colour,
		// UVs or visibility appear only after NotifyContentsChanged.
		if (m_ContentsChanged) //significant updating occured, rebuild everything.
		{
			BuildMesh();
		}

		UpdateTransform();
	}

	public virtual void  Shutdown()
	{
		RemoveAllControls();
		// The mesh and object are destroyed only if the first Update created them.
		if (m_GameObject != null)
		{
			UnityEngine.Object.Destroy(m_GameObject);
			m_GameObject = null;
			UnityEngine.Object.Destroy(m_Mesh);
			m_Mesh = null;
		}
		UnityEngine.Object.Destroy(m_Material);
		m_Material = null;
	}

	public virtual int GetControlCount()
	{
		return m_Controls.length;
	}

	public virtual void NotifyContentsChanged()
	{
		m_ContentsChanged = true;
	}

	public virtual void Initialise()
	{
	}

	private string GameObjectName()
	{
		return RuntimeServices.op_Addition("UISystem:", GetTextureName());
	}

	private void InitGameObjects() 
	{
		m_GameObject = new GameObject(GameObjectName());
		m_GameObject.AddComponent("MeshFilter");
		m_GameObject.AddComponent("MeshRenderer");
		MeshFilter meshFilter = (MeshFilter) m_GameObject.GetComponent(typeof(MeshFilter));
		MeshRenderer meshRenderer = (MeshRenderer) m_GameObject.GetComponent(typeof(MeshRenderer));
		LoadMaterial();
		meshRenderer.renderer.material = m_Material;
		m_Mesh = meshFilter.mesh;
	}

	//n is 0,1,2 or 3
	private Vector3 GetAbsoluteCoordinates(UIControl q, int n, float z)
	{
		// Maps corner n of the control's pixel rect to local mesh space, where both axes run from
		// -0.5 to 0.5 and y is flipped. On an 800x600 screen, corner 0 of a rect at (200,150)
		// gives (0.25-0.5, 1-0.25-0.5) = (-0.25, 0.25). Any other n leaves the corner at (-0.5,
		// 0.5).
		Vector3 vector = new Vector3();
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		Rect elementRect = q.ComputeFinalDimensions();
		if (n == 0)
		{
			vector.x = elementRect.x/screenWidth;
			vector.y = elementRect.y/screenHeight;
		}
		else if (n == 1)
		{
			vector.x = (elementRect.x+elementRect.width)/screenWidth;
			vector.y = elementRect.y/screenHeight;
		}
		else if (n == 2)
		{
			vector.x = elementRect.x/screenWidth;
			vector.y = (elementRect.y+elementRect.height)/screenHeight;
		}
		else if (n == 3)
		{
			vector.x = (elementRect.x+elementRect.width)/screenWidth;
			vector.y = (elementRect.y+elementRect.height)/screenHeight;
		}

		vector.x = vector.x-0.5f;
		vector.y = 1-vector.y-0.5f;
		if (z == 0)
		{
			vector.z = 0;
		}
		else
		{
			vector.z = 0f;
			//move point into depth
			float angle = (Camera.main.fov*3.14159265f)/180;
			float sinAngle = Mathf.Sin(angle);
			float near = Camera.main.near;
			// The sines cancel, so this is (near+z)/near. With near 0.3 and z 0.3, x and y double,
			// which keeps the point at about the same screen position once it sits z further from
			// the camera.
			float depthScale = (sinAngle*(near+z))/(sinAngle*near);
			vector *= depthScale;
			vector.z = z;
		}
		return vector;
	}

	private void BuildMesh()
	{
		Array vertices = new Array();
		Array uvs = new Array();
		Array triangles = new Array();
		Array colours = new Array();
		int count = m_Controls.length;
		for (int i = 0; i < count; i++)
		{
			UIControl element = (m_Controls[i] as UIControl);

			if (!element.IsVisible())
			{
				continue;
			}
			// Each visible control adds four vertices in the order top-left, top-right,
			// bottom-left, bottom-right. firstVertex offsets the indices, so the second visible
			// quad uses 4 to 7.
			int firstVertex = vertices.length;
			float zOffset = element.GetZOffset();
			Vector3 topLeft = GetAbsoluteCoordinates(element, 0, zOffset);
			Vector3 topRight = GetAbsoluteCoordinates(element, 1, zOffset);
			Vector3 bottomLeft = GetAbsoluteCoordinates(element, 2, zOffset);
			Vector3 bottomRight = GetAbsoluteCoordinates(element, 3, zOffset);
			vertices.Add(topLeft);
			vertices.Add(topRight);
			vertices.Add(bottomLeft);
			vertices.Add(bottomRight);
			colours.Add(element.Colour());
			colours.Add(element.Colour());
			colours.Add(element.Colour());
			colours.Add(element.Colour());
			uvs.Add(element.GetTopLeftUV());
			uvs.Add(element.GetTopRightUV());
			uvs.Add(element.GetBottomLeftUV());
			uvs.Add(element.GetBottomRightUV());
			// There are two triangles per quad, (0,1,2) and (1,3,2), which together cover the
			// rectangle.
			triangles.Add(firstVertex + 0);
			triangles.Add(firstVertex + 1);
			triangles.Add(firstVertex + 2);
			triangles.Add(firstVertex + 1);
			triangles.Add(firstVertex + 3);
			triangles.Add(firstVertex + 2);
		}
		// Clearing first drops the old triangles, which could refer to vertices beyond the new,
		// shorter vertex array.
		m_Mesh.Clear();
		m_Mesh.vertices = (Vector3[]) vertices.ToBuiltin(typeof(Vector3));
		m_Mesh.uv = (Vector2[]) uvs.ToBuiltin(typeof(Vector2));
		m_Mesh.triangles = (int[]) triangles.ToBuiltin(typeof(int));
		m_Mesh.colors = (Color[]) colours.ToBuiltin(typeof(Color));
		m_Mesh.RecalculateBounds();
		m_ContentsChanged = false;
	}	
	
	private float MeshHeight(float n)
	{
		// halfFov is half the vertical field of view in radians. The result equals
		// 2*n*tan(halfFov), the view height at distance n. With fov 60 and n 1, that is about
		// 1.155.
		float halfFov = (Camera.main.fov)/360 * 3.14159265f;
		float hypotenuse = n / Mathf.Cos(halfFov);
		float halfHeight = Mathf.Sqrt(hypotenuse * hypotenuse - n * n);
		return halfHeight * 2;
	}

	private void UpdateTransform()
	{
		if (m_GameObject != null)
		{
			Transform transform = Camera.main.transform;
			// The object sits just past the near plane so that it lies inside the camera's visible
			// depth.
			float distance = Camera.main.near+0.00001f;
			m_GameObject.transform.position = transform.position+transform.rotation*new Vector3(0f, 0f, distance);
			m_GameObject.transform.localRotation = transform.rotation;
			float height = MeshHeight(distance);
			float screenWidth = Screen.width;
			float screenHeight = Screen.height;
			float aspect = screenWidth / screenHeight;
			float width = height * aspect;
			Vector3 scale = new Vector3(width, height, 1f);
			// Scaling the local vertices, which span -0.5 to 0.5, by the view's width and height
			// makes the quad fill the view. Each control's pixel rect then lands at its screen
			// position.
			m_GameObject.transform.localScale = scale;
		}
	}

	private void LoadMaterial()
	{
		// If the shader or the texture is missing, an error is logged and m_Material stays null.
		Shader shader = (Resources.Load("UISystem/Shaders/HUDShader") as Shader);
		if (shader != null)
		{
			Texture texture = null;
			if (m_TextureName.StartsWith("__custom", StringComparison.Ordinal) && m_Controls.length > 0)
			{
				UIControl element = (m_Controls[0] as UIControl);
				if (!RuntimeServices.EqualityOperator(element, null))
				{
					if (element.GetCustomTexture() != null) texture = element.GetCustomTexture();
				}
			}
			if (texture == null)
			{
				texture = (Resources.Load(m_TextureName) as Texture);
			}
			if (texture != null)
			{
				// Clamp keeps UVs at the edges from sampling the opposite side of the texture.
				texture.wrapMode = TextureWrapMode.Clamp;
				 (m_Material = new Material(shader)).mainTexture = texture;		
			}
			else
			{
				Debug.LogError(RuntimeServices.op_Addition("Error loading texture: ", m_TextureName));
			}
		}
		else
		{
			Debug.LogError("Error loading HUDShader");
		}
	}
}
