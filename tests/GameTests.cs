/*
 * Drives the game through the Host scene and Engine.frame with chosen time steps, and checks room
 * layout, wall tracing, shrinking, crushing and stickers. GameObject.scene is one static list, so
 * each test begins with Host.createScene, which clears it. Tests then change fields or wall points
 * between frames and assert on the scene and the GameManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scene is shared, as in Unity.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	private const float frame = 1.0f / 60.0f;

	/// <summary>
	/// One frame runs GameManager.Start. With immediately true, spawnRoom never yields, so
	/// StartCoroutine builds every start room within that frame.
	/// </summary>
	private static GameManager start()
	{
		GameManager manager = Host.createScene();
		Engine.frame(frame);
		return manager;
	}

	[Fact]
	public void startLaysOutRoomsOutwardWithOnlyTheInnermostActive()
	{
		Room[] rooms = start().rooms.ToArray();

		// 3 is the default startRooms.
		Assert.Equal(3, rooms.Length);
		for (int i = 1; i < rooms.Length; i++)
			Assert.True(rooms[i].transform.localScale.x > rooms[i - 1].transform.localScale.x);
		// Only the innermost room's wall collider is enabled.
		Assert.Equal(new[] { true, false, false }, rooms.Select(r => r.GetComponent<EdgeCollider2D>().enabled));
	}

	[Fact]
	public void setupWallsTheWalkedCellsAndLaysTheDoorAcrossTheLastGap()
	{
		GameManager manager = Host.createScene();
		// Even sizes are made odd to give a centre cell.
		manager.xCells = 4;
		manager.yCells = 6;
		manager.initScale = 2.0f;
		manager.wallColour = new Color32(255, 0, 0, 255);
		Engine.frame(frame);
		Room room = manager.rooms.First.Value;

		// The sizes 4 and 6 become 5 and 7, which puts the centre cell at index (2, 3).
		Assert.Equal((5, 7), (room.cells.GetLength(0), room.cells.GetLength(1)));
		Assert.NotNull(room.cells[2, 3]);
		Assert.Equal(manager.minWalkedCells, room.cells.Cast<Cell>().Count(c => c != null));

		LineRenderer walls = room.GetComponent<LineRenderer>();
		Vector2[] points = Enumerable.Range(0, walls.positionCount).Select(i => (Vector2)walls.GetPosition(i)).ToArray();
		// Appending the first point also checks the gap segment that the door covers. Each step
		// must be exactly one CellSize along a single axis.
		Vector2[] loop = points.Append(points[0]).ToArray();
		for (int i = 1; i < loop.Length; i++)
			Assert.Contains((Math.Abs(loop[i].x - loop[i - 1].x), Math.Abs(loop[i].y - loop[i - 1].y)), new[] { (room.CellSize, 0.0f), (0.0f, room.CellSize) });

		LineRenderer door = room.transform.Find("Door").GetComponent<LineRenderer>();
		// This matches Exit.setWalls, which runs from the last wall point to the first.
		Assert.Equal(new[] { points[points.Length - 1], points[0] }, new Vector2[] { door.GetPosition(0), door.GetPosition(1) });
		Assert.Equal(points, room.GetComponent<EdgeCollider2D>().points);
		// With no rooms yet, the first room takes initScale.
		Assert.Equal(Vector3.one * 2.0f, room.transform.localScale);
		// Color32 (255, 0, 0, 255) converts to (1, 0, 0, 1).
		Assert.All(new[] { walls.startColor, walls.endColor, walls.material.color }, c => Assert.Equal(new Color(1.0f, 0.0f, 0.0f, 1.0f), c));
	}

	/// <summary>
	/// Subclasses Room so the test can set up its cell grid and call its tracing directly.
	/// </summary>
	private class CornerRoom : Room
	{
		/// <summary>
		/// Two cells that touch only at a corner, traced from the top edge of the upper one.
		/// </summary>
		public List<Vector3> trace()
		{
			CellSize = 5.0f;
			cells = new Cell[2, 2];
			for (int c = 0; c < 2; c++)
			{
				cells[c, c] = new Cell();
				foreach (Face face in Enum.GetValues<Face>())
					addEdge(c, c, 0.0f, 0.0f, face);
			}
			// The start edge is marked as walked so the trace does not take it again.
			Cell.Edge start = cells[1, 1].edges[(int)Face.TOP];
			start.walked = true;
			return traceWall(new List<Vector3> { start.p1, start.p2 });
		}
	}

	[Fact]
	public void traceWallEndsWhereCellsTouchAtACornerHavingWalkedEachEdgeOnce()
	{
		CornerRoom room = new CornerRoom();
		List<Vector3> route = room.trace();

		// Eight edges give nine points: the start edge adds two, the other seven add one each, and
		// the last point comes back to the first.
		Assert.Equal(9, route.Count);
		Assert.Equal(route[0], route[8]);
		Assert.All(room.cells[0, 0].edges.Concat(room.cells[1, 1].edges), e => Assert.True(e.walked));
	}

	[Fact]
	public void updateShrinksTheRoomUntilBelowMinScaleItIsDestroyed()
	{
		GameManager manager = start();
		Room room = manager.rooms.First.Value;
		LineRenderer walls = room.GetComponent<LineRenderer>();

		// The rooms were built during Start's frame, after that frame's Update list was taken. So
		// these two frames are the first two Updates.
		Engine.frame(0.5f);
		Engine.frame(0.25f);

		// The scale falls by time: 1 - 0.75 s × 0.2 = 0.85.
		Assert.Equal(1.0f - 0.75f * manager.scaleChange, room.transform.localScale.x, 5);
		// The width falls by a fixed amount each frame, whatever its length.
		Assert.Equal(1.0f - 2.0f * manager.widthChange, walls.widthMultiplier, 5);
		Assert.Contains(room.gameObject, GameObject.scene);

		// Setting MinScale to the current magnitude means the next shrink goes below it.
		room.MinScale = room.transform.localScale.magnitude;
		Engine.frame(frame);
		Assert.DoesNotContain(room.gameObject, GameObject.scene);
	}

	[Fact]
	public void moreThanTwoPlayerContactsCrushThePlayerAndReplaceTheRoom()
	{
		GameManager manager = start();
		Room room = manager.rooms.First.Value, next = manager.rooms.First.Next.Value, outermost = manager.rooms.Last.Value;
		LineRenderer door = room.transform.Find("Door").GetComponent<LineRenderer>();
		EdgeCollider2D walls = room.GetComponent<EdgeCollider2D>();
		GameObject player = GameObject.scene.First(g => g.name == "Player");
		// Each segment of this U passes within the player's radius.
		Vector2[] u = { new Vector2(-0.4f, 1.0f), new Vector2(-0.4f, -0.4f), new Vector2(0.4f, -0.4f), new Vector2(0.4f, 1.0f) };

		// With three points there are only two segments, which is not enough to crush. Then, with
		// four segments but no Player tag, nothing is crushed either.
		walls.points = u.Take(3).ToArray();
		Engine.frame(frame);
		player.tag = "Untagged";
		walls.points = u;
		Engine.frame(frame);
		Assert.Equal(0, manager.numCrushed);
		Assert.Equal(3, manager.rooms.Count);

		player.tag = "Player";
		// Moving the player and giving it a velocity makes the reset to zero visible.
		player.transform.position = new Vector3(0.05f, 0.0f, 0.0f);
		player.GetComponent<Rigidbody2D>().velocity = new Vector2(1.0f, 1.0f);
		// Captures the console, where AudioSource writes the clips it plays.
		StringWriter console = new StringWriter();
		Console.SetOut(console);
		Engine.frame(frame);

		Assert.Contains("Playing SCREAM", console.ToString());
		Assert.Contains(GameObject.scene, g => g.name == "AARRGGHH" && g.GetComponent<StickerController>() != null);
		Assert.Equal(1, manager.numCrushed);
		Assert.Equal(new Vector3(), player.transform.position);
		Assert.Equal(new Vector2(), player.GetComponent<Rigidbody2D>().velocity);
		Assert.False(walls.enabled);
		Assert.False(door.enabled);
		Assert.DoesNotContain(room.gameObject, GameObject.scene);
		Assert.Equal(new[] { next, outermost }, manager.rooms);
		Assert.True(next.GetComponent<EdgeCollider2D>().enabled);

		// The replacement's coroutine first yielded WaitForSeconds(spawnDelay). After half of it,
		// the wait is still positive. After the second half it reaches zero and the room is built
		// outside the outermost one.
		Engine.frame(manager.spawnDelay / 2.0f);
		Assert.Equal(2, manager.rooms.Count);
		Engine.frame(manager.spawnDelay / 2.0f);
		Assert.Equal(3, manager.rooms.Count);
		Assert.True(manager.rooms.Last.Value.transform.localScale.x > outermost.transform.localScale.x);
		Assert.False(manager.rooms.Last.Value.GetComponent<EdgeCollider2D>().enabled);
	}

	[Fact]
	public void stickerFadesOverASecondWhileItKeepsGrowingAndSpinning()
	{
		GameManager manager = start();
		manager.showSticker(Sticker.AARRGGHH);
		GameObject sticker = GameObject.scene.Last();
		Image image = sticker.GetComponent<Image>();

		Engine.frame(0.5f);
		// Alpha falls linearly, so it is 0.5 after half a second.
		Assert.Equal(0.5f, image.color.a, 5);
		float spin = sticker.transform.eulerAngles.z;
		Assert.NotEqual(0.0f, spin);
		Assert.InRange(spin, -manager.rotateSpeedMax, manager.rotateSpeedMax);

		Engine.frame(0.5f);
		Engine.frame(0.5f);
		// After 1.5 s, alpha is clamped at zero while the scale keeps growing. Equal frames each
		// add the same spin.
		Assert.Equal(0.0f, image.color.a);
		Assert.Equal(1.0f + 1.5f * manager.stickerScale, sticker.transform.localScale.x, 5);
		Assert.Equal(3.0f * spin, sticker.transform.eulerAngles.z, 4);
	}
}
