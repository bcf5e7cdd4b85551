using UnityEngine;

//contained class
public class LoopTime {
	/// <summary>
	/// Timing records for animation keyframes.
	/// </summary>
	public int Loop;
	public float Time;
}
//contained class
public class PositionTime {
	public Vector2 Position;
	public float Time;
}
//contained class
public class AlphaTime {	
	public float Alpha;
	public float Time;
}
