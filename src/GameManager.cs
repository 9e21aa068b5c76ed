using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	/// <summary>
	/// The first room is the innermost, active one.
	/// </summary>
	public LinkedList<Room> rooms = new LinkedList<Room>();
	public int numDisplayedRooms;
	public int numCrushed;

	public int startRooms = 3;
	public int xCells = 5;
	public int yCells = 5;
	public int minWalkedCells = 8;
	public Color32 wallColour = new Color32(255, 255, 255, 255);

	public float initScale = 1.0f;
	/// <summary>
	/// How much larger a new room is than the outermost one.
	/// </summary>
	public float roomSpacing = 0.5f;
	/// <summary>
	/// Per second. A player of radius 0.5 is crushed within seconds, before minScale destroys the room.
	/// </summary>
	public float scaleChange = 0.2f;
	public float minScale = 0.1f;
	/// <summary>
	/// Per frame.
	/// </summary>
	public float widthChange = 0.001f;
	/// <summary>
	/// Seconds from a crush to the next room.
	/// </summary>
	public float spawnDelay = 1.0f;

	public float stickerScale = 1.0f;
	public float rotateSpeedMax = 5.0f;

	private AudioSource audioSource;

	private void Awake()
	{
		Instance = this;
		audioSource = GetComponent<AudioSource>();
	}

	private void Start()
	{
		for (int i = 0; i < startRooms; i++)
			Call_SpawnRoom(true);
	}

	public void playAudio(AudioFile file)
	{
		audioSource.PlayOneShot(Resources.Load<AudioClip>(file.ToString()));
	}

	public void showSticker(Sticker sticker)
	{
		GameObject stickerObject = new GameObject(sticker.ToString());
		stickerObject.AddComponent<Image>().sprite = Resources.Load<Sprite>(sticker.ToString());
		StickerController controller = stickerObject.AddComponent<StickerController>();
		controller.stickerScale = stickerScale;
		controller.rotateSpeedMax = rotateSpeedMax;
	}

	public void addCrushed()
	{
		numCrushed++;
		Debug.Log("Crushed: " + numCrushed);
	}

	/// <summary>
	/// Static, and run on Instance, because the crushed room that calls it is destroyed right after.
	/// </summary>
	public static void Call_SpawnRoom(bool immediately)
	{
		Instance.StartCoroutine(Instance.spawnRoom(immediately));
	}

	/// <summary>
	/// Builds a room outside the outermost one, or at initScale where no room is left.
	/// </summary>
	private IEnumerator spawnRoom(bool immediately)
	{
		if (!immediately)
			yield return new WaitForSeconds(spawnDelay);

		GameObject roomObject = new GameObject("Room");
		roomObject.AddComponent<LineRenderer>();
		roomObject.AddComponent<EdgeCollider2D>().enabled = false;

		GameObject door = new GameObject("Door");
		door.transform.parent = roomObject.transform;
		door.AddComponent<LineRenderer>();
		door.AddComponent<Exit>();

		Room room = roomObject.AddComponent<Room>();
		room.minWalkedCells = minWalkedCells;
		room.ScaleChange = scaleChange;
		room.MinScale = minScale;
		room.WidthChange = widthChange;

		float scale = rooms.Count == 0 ? initScale : rooms.Last.Value.transform.localScale.x + roomSpacing;
		room.setup(xCells, yCells, scale, wallColour);
		rooms.AddLast(room);
		numDisplayedRooms++;
	}
}
