/*
 * Builds a random room outline on a grid of cells, then shrinks the room until it is destroyed.
 * setup grows a connected group of cells by a random walk from the grid's centre cell. It then
 * gives every cell face with no neighbouring cell an edge, and chains those edges head to tail
 * into one loop that becomes the LineRenderer positions and the EdgeCollider2D points. The cells
 * grid, numCreatedCells, exitCoords and each edge's walked flag carry state between these steps.
 * setup relies on the components fetched in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public enum AudioFile
{
	SCREAM,
	JOY,
	NOPE
}

public enum Sticker
{
	AARRGGHH,
	YIPPEE,
	IDONTTHINKSO
}

public enum Direction
{
	NORTH,
	EAST,
	SOUTH,
	WEST,
	UNKNOWN
}

public enum Face
{
	TOP,
	RIGHT,
	BOTTOM,
	LEFT
}

public class Room : MonoBehaviour
{
	public float InitScale { get; set; }
	public float ScaleChange { get; set; }

	/// <summary>
	/// Holds the magnitude of the whole localScale vector, as set in Update, so a uniform per-axis
	/// scale of 1 gives about 1.732.
	/// </summary>
	public float CurrentScale { get; set; }
	public float MinScale { get; set; }

	public float Width { get; set; }
	public float WidthChange { get; set; }

	public float CellSize { get; set; }

	/// <summary>
	/// A null entry is outside the room; the first index is x, and the second is y, which grows
	/// toward NORTH.
	/// </summary>
	public Cell[,] cells;
	/// <summary>
	/// randomWalk stops as soon as numCreatedCells equals this value.
	/// </summary>
	public int minWalkedCells;

	public int numCreatedCells;
	/// <summary>
	/// Grid indices of the first created cell in the x-then-y scan in setup, not a world position.
	/// </summary>
	public Vector2? exitCoords;

	public Exit exit;

	private LineRenderer walls;
	private EdgeCollider2D edgeCollider; 

	private void Awake()
	{
		walls = GetComponent<LineRenderer>();
		edgeCollider = GetComponent<EdgeCollider2D>();

		exitCoords = null;
		// setup uses this size to place every edge.
		CellSize = 5.0f;

		// Expects a child object named "Door" that carries an Exit component.
		exit = gameObject.transform.Find("Door").GetComponent<Exit>();
	}

	public void setActiveRoom(bool enable)
	{
		if (edgeCollider != null)
			edgeCollider.enabled = enable;
	}

	protected Direction randomDirection(int x, int y)
	{
		// Retries until a roll points inside the grid; at x = 0 a roll of 3 (WEST) leaves UNKNOWN
		// and draws again.
		Direction dir = Direction.UNKNOWN;
		do
		{
			int d = UnityEngine.Random.Range(0, 4);
			switch (d)
			{
				case 0:
					if (y < cells.GetLength(1) - 1) dir = Direction.NORTH;
					break;
				case 1:
					if (x < cells.GetLength(0) - 1) dir = Direction.EAST;
					break;
				case 2:
					if (y > 0) dir = Direction.SOUTH;
					break;
				case 3:
					if (x > 0) dir = Direction.WEST;
					break;
			}
		}
		while (dir == Direction.UNKNOWN);
		return dir;
	}

	/// <summary>
	/// Sets the flag on both cells, because the neighbour may have been created earlier; faces
	/// whose flag stays false get a wall edge in setup.
	/// </summary>
	protected void setCellAdjacencies(int x, int y) {

		// North
		if (y < (cells.GetLength(1) - 1))
		{
			if (cells[x, y + 1] != null)
			{
				cells[x, y].adjacent[(int)Face.TOP] = true;
				cells[x, y + 1].adjacent[(int)Face.BOTTOM] = true;
			}
		}

		// East
		if (x < (cells.GetLength(0) - 1))
		{
			if (cells[x + 1, y] != null)
			{
				cells[x, y].adjacent[(int)Face.RIGHT] = true;
				cells[x + 1, y].adjacent[(int)Face.LEFT] = true;
			}
		}

		// South
		if (y > 0)
		{
			if (cells[x, y - 1] != null)
			{
				cells[x, y].adjacent[(int)Face.BOTTOM] = true;
				cells[x, y - 1].adjacent[(int)Face.TOP] = true;
			}
		}

		// West
		if (x > 0)
		{
			if (cells[x - 1, y] != null)
			{
				cells[x, y].adjacent[(int)Face.LEFT] = true;
				cells[x - 1, y].adjacent[(int)Face.RIGHT] = true;
			}
		}

	}

	protected void randomWalk(int x, int y) 
	{
		// Revisited cells are walked through without counting, so the walk keeps going until
		// enough distinct cells exist.
		if (numCreatedCells == minWalkedCells)
			return;

		if (cells[x, y] == null){
			cells[x, y] = new Cell();
			numCreatedCells++;
			setCellAdjacencies(x, y);
		}
		
		switch (randomDirection(x, y))
		{
			case Direction.NORTH:
				randomWalk(x, y + 1);
				break;
			case Direction.EAST:
				randomWalk(x + 1, y);
				break;
			case Direction.SOUTH:
				randomWalk(x, y - 1);
				break;
			case Direction.WEST:
				randomWalk(x - 1, y);
				break;
		}
	}

	/// <summary>
	/// Scans the cells in the same x-then-y order and returns the first unwalked edge that starts
	/// at the given point, or null; Unity's Vector2 equality tolerates the tiny float differences
	/// between points computed by separate addEdge formulas.
	/// </summary>
	protected Cell.Edge findConnectedEdge(Vector2 lastP2)
	{
		Cell.Edge connectedEdge = null;
		for (int x = 0; x < cells.GetLength(0); x++) 
		{
			for (int y = 0; y < cells.GetLength(1); y++)
			{
				if (cells[x, y] == null)
					continue;
				
				if (cells[x, y].edges[(int)Face.TOP] != null && cells[x, y].edges[(int)Face.TOP].p1 == lastP2 && !cells[x, y].edges[(int)Face.TOP].walked)
				{
					connectedEdge = cells[x, y].edges[(int)Face.TOP];
					return connectedEdge;
				}
				else if (cells[x, y].edges[(int)Face.RIGHT] != null && cells[x, y].edges[(int)Face.RIGHT].p1 == lastP2 && !cells[x, y].edges[(int)Face.RIGHT].walked)
				{
					connectedEdge = cells[x, y].edges[(int)Face.RIGHT];
					return connectedEdge;
				}
				else if (cells[x, y].edges[(int)Face.BOTTOM] != null && cells[x, y].edges[(int)Face.BOTTOM].p1 == lastP2 && !cells[x, y].edges[(int)Face.BOTTOM].walked)
				{
					connectedEdge = cells[x, y].edges[(int)Face.BOTTOM];
					return connectedEdge;
				}
				else if (cells[x, y].edges[(int)Face.LEFT] != null && cells[x, y].edges[(int)Face.LEFT].p1 == lastP2 && !cells[x, y].edges[(int)Face.LEFT].walked)
				{
					connectedEdge = cells[x, y].edges[(int)Face.LEFT];
					return connectedEdge;
				}
			}
		}
		return connectedEdge;
	}

	/// <summary>
	/// Follows edges head to tail, marking each walked, so that no edge is followed twice and reaching
	/// the starting edge's p1 again ends the trace.
	/// </summary>
	protected List<Vector3> traceWall(List<Vector3> route)
	{
		// The last route point is a Vector3, and assigning it to a Vector2 drops z.
		Vector2 p2 = route[route.Count - 1];
		Cell.Edge connectedEdge = findConnectedEdge(p2);

		// With no unwalked edge left at this point, the loop is closed and the route is returned
		// as is.
		if (connectedEdge != null){
			connectedEdge.walked = true;
			route.Add(connectedEdge.p2);
			route = traceWall(route);
		}
		return route;
	}

	/// <summary>
	/// Edges run clockwise (TOP left to right, RIGHT downward, BOTTOM right to left, LEFT upward),
	/// so one edge's p2 is the next edge's p1. With CellSize 5 and offsets 5, cell (1,1) gets TOP
	/// from (-2.5, 2.5) to (2.5, 2.5).
	/// </summary>
	protected void addEdge(int x, int y, float xOffset, float yOffset, Face face) 
	{
		switch (face)
		{
			case Face.TOP:
				cells[x, y].edges[(int)Face.TOP] = new Cell.Edge();
				cells[x, y].edges[(int)Face.TOP].p1 = new Vector2(x * CellSize - CellSize/2.0f - xOffset, y * CellSize + CellSize/2.0f - yOffset);
				cells[x, y].edges[(int)Face.TOP].p2 = new Vector2(x * CellSize + CellSize/2.0f - xOffset, y * CellSize + CellSize/2.0f - yOffset);
				break;
			case Face.RIGHT:
				cells[x, y].edges[(int)Face.RIGHT] = new Cell.Edge();
				cells[x, y].edges[(int)Face.RIGHT].p1 = new Vector2(x * CellSize + CellSize/2.0f - xOffset, y * CellSize + CellSize/2.0f - yOffset);
				cells[x, y].edges[(int)Face.RIGHT].p2 = new Vector2(x * CellSize + CellSize/2.0f - xOffset, y * CellSize - CellSize/2.0f - yOffset);
				break;
			case Face.BOTTOM:
				cells[x, y].edges[(int)Face.BOTTOM] = new Cell.Edge();
				cells[x, y].edges[(int)Face.BOTTOM].p1 = new Vector2(x * CellSize + CellSize/2.0f - xOffset, y * CellSize - CellSize/2.0f - yOffset);
				cells[x, y].edges[(int)Face.BOTTOM].p2 = new Vector2(x * CellSize - CellSize/2.0f - xOffset, y * CellSize - CellSize/2.0f - yOffset);
				break;
			case Face.LEFT:
				cells[x, y].edges[(int)Face.LEFT] = new Cell.Edge();
				cells[x, y].edges[(int)Face.LEFT].p1 = new Vector2(x * CellSize - CellSize/2.0f - xOffset, y * CellSize - CellSize/2.0f - yOffset);
				cells[x, y].edges[(int)Face.LEFT].p2 = new Vector2(x * CellSize - CellSize/2.0f - xOffset, y * CellSize + CellSize/2.0f - yOffset);
				break;
		}
	}

	public void setup(int xCells, int yCells, float initScale, Color32 wallColour)
	{
		// Make the number of cells odd to provide a "center" cell, from which we can walk off
		if (xCells % 2 == 0)
			xCells++;
		if (yCells % 2 == 0)
			yCells++;

		// For example, a request for 4 by 6 becomes 5 by 7, and the centre cell is (2, 3).
		cells = new Cell[xCells, yCells];

		int centerX = xCells / 2;
		int centerY = yCells / 2;

		// Figure out the translation needed to shift to the center of the grid
		float centerTranslateX = centerX * CellSize;
		// Subtracting these offsets in addEdge puts the centre cell's middle at the room's local
		// origin, for example 2 * 5 = 10 on x.
		float centerTranslateY = centerY * CellSize;

		// Trace out room walls
		List<Vector3> route = new List<Vector3>();

		// Start walk
		randomWalk(centerX, centerY);

		Debug.Log("Num cells: " + numCreatedCells);

		// Add edges to each cell
		for (int x = 0; x < xCells; x++)
		{
			for (int y = 0; y < yCells; y++)
			{
				if (cells[x, y] != null) 
				{
					// The first created cell has the lowest x, so no cell exists to its west and
					// its LEFT edge is always present; one of the branches below therefore always
					// seeds the route.
					if (!exitCoords.HasValue) 
						exitCoords = new Vector2(x, y);

					if (!cells[x, y].adjacent[(int)Face.TOP])
						addEdge(x, y, centerTranslateX, centerTranslateY, Face.TOP);

					if (!cells[x, y].adjacent[(int)Face.RIGHT])
						addEdge(x, y, centerTranslateX, centerTranslateY, Face.RIGHT);

					if (!cells[x, y].adjacent[(int)Face.BOTTOM])
						addEdge(x, y, centerTranslateX, centerTranslateY, Face.BOTTOM);

					if (!cells[x, y].adjacent[(int)Face.LEFT])
						addEdge(x, y, centerTranslateX, centerTranslateY, Face.LEFT);
				}
			}
		}

		// Start at exitCoords and trace out the walls
		Vector3[] vertices = null;
		// The exit cell's first existing edge, in TOP, RIGHT, BOTTOM, LEFT order, gives the first
		// two route points and is marked walked so the trace cannot take it again.
		int exitX = (int)exitCoords.Value.x;
		int exitY = (int)exitCoords.Value.y;

		// Add start walking position for wall tracing
		if (cells[exitX, exitY].edges[(int)Face.TOP] != null)
		{
			route.Add(cells[exitX, exitY].edges[(int)Face.TOP].p1);
			route.Add(cells[exitX, exitY].edges[(int)Face.TOP].p2);
			cells[exitX, exitY].edges[(int)Face.TOP].walked = true;

		}
		else if (cells[exitX, exitY].edges[(int)Face.RIGHT] != null)
		{
			route.Add(cells[exitX, exitY].edges[(int)Face.RIGHT].p1);
			route.Add(cells[exitX, exitY].edges[(int)Face.RIGHT].p2);
			cells[exitX, exitY].edges[(int)Face.RIGHT].walked = true;

		}
		else if (cells[exitX, exitY].edges[(int)Face.BOTTOM] != null)
		{
			route.Add(cells[exitX, exitY].edges[(int)Face.BOTTOM].p1);
			route.Add(cells[exitX, exitY].edges[(int)Face.BOTTOM].p2);
			cells[exitX, exitY].edges[(int)Face.BOTTOM].walked = true;

		}
		else if (cells[exitX, exitY].edges[(int)Face.LEFT] != null)
		{
			route.Add(cells[exitX, exitY].edges[(int)Face.LEFT].p1);
			route.Add(cells[exitX, exitY].edges[(int)Face.LEFT].p2);
			cells[exitX, exitY].edges[(int)Face.LEFT].walked = true;
		}

		// The trace comes back to the seed edge's p1, and that point is then removed below.
		route = traceWall(route);

		// Going around in a full circle results in the starting position
		// being added twice. Remove the last element
		route.RemoveAt(route.Count - 1);

		// Colours, positions and collider points are set only when both components were found in
		// Awake.
		if (walls != null && edgeCollider != null)
		{
			walls.startColor = wallColour;
			walls.endColor = wallColour;
			walls.material.color = wallColour;

			vertices = route.ToArray();
			walls.positionCount = vertices.Length;
			walls.SetPositions(vertices);

			// Setup Collider
			Vector2[] edgePositions = new Vector2[walls.positionCount];
			for (int i = 0; i < walls.positionCount; i++)
			{
				// Each LineRenderer position is a Vector3 that becomes a Vector2 here, so the
				// collider follows the drawn wall.
				edgePositions[i] = walls.GetPosition(i);
			}
			edgeCollider.points = edgePositions;

			// Enable collider for the first room
			if (GameManager.Instance.numDisplayedRooms == 0)
				edgeCollider.enabled = true;

			// Setup Exit
			exit.setWalls(walls);
		}

		// The room starts at initScale on every axis and shrinks from there in Update.
		transform.localScale = Vector3.one * initScale;
		walls.widthMultiplier = 1.0f;
	}

    private void Update()
    {
		// Shrinks by ScaleChange per second on each axis.
		transform.localScale -= (Vector3.one * ScaleChange) * Time.deltaTime;
		// The check below compares this vector magnitude, not a single axis, against MinScale.
		CurrentScale = transform.localScale.magnitude;
		// This step is applied once per frame and is not scaled by deltaTime.
		walls.widthMultiplier -= WidthChange;

        // Destroy room
        if (transform.localScale.magnitude < MinScale)
			Destroy(gameObject);
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
		if (collision.gameObject.tag == "Player")
		{
			// The player counts as crushed only when it touches the walls at more than two contact
			// points at once.
			if (collision.contacts.GetLength(0) > 2) 
			{
				GameManager.Instance.playAudio(AudioFile.SCREAM);
				GameManager.Instance.showSticker(Sticker.AARRGGHH);
				GameManager.Instance.addCrushed();
				edgeCollider.enabled = false;
				exit.disableDoor();
				// Moves the player back to the world origin and stops its motion.
				collision.transform.position = Vector2.zero;
				collision.transform.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

				// Remove this room from the GameManager
				GameManager.Instance.rooms.RemoveFirst();
                
				// Enable the next room, if it exists
                if (GameManager.Instance.rooms.Count != 0)
					GameManager.Instance.rooms.First.Value.setActiveRoom(true);
				
				// Removes this room from the displayed count before asking GameManager to spawn
				// another room.
				GameManager.Instance.numDisplayedRooms--;
				GameManager.Call_SpawnRoom(false);
				Destroy(gameObject);
			}
		}
    }
}
