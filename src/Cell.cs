using UnityEngine;

/// <summary>
/// One grid cell of a room. adjacent and edges follow Face order TOP, RIGHT, BOTTOM, LEFT; a cell has
/// an edge only where no neighbouring cell shares that face.
/// </summary>
public class Cell
{
	public bool[] adjacent = new bool[4];
	public Edge[] edges = new Edge[4];

	/// <summary>
	/// A wall segment from p1 to p2. walked marks it as already part of the traced wall.
	/// </summary>
	public class Edge
	{
		public Vector2 p1;
		public Vector2 p2;
		public bool walked;
	}
}
