using UnityEngine;

/// <summary>
/// The door on the room's child "Door". The walls stop one edge short of a closed loop, and the door
/// lies across that gap.
/// </summary>
public class Exit : MonoBehaviour
{
	private LineRenderer door;

	private void Awake()
	{
		door = GetComponent<LineRenderer>();
	}

	/// <summary>
	/// Lays the door from the walls' last point to their first.
	/// </summary>
	public void setWalls(LineRenderer walls)
	{
		door.positionCount = 2;
		door.SetPositions(new Vector3[] { walls.GetPosition(walls.positionCount - 1), walls.GetPosition(0) });
	}

	public void disableDoor()
	{
		door.enabled = false;
	}
}
