// A plain stand-in for the Unity player, which is not rebuilt here: it builds the objects that the
// scene would hold and runs frames of 1/60 s for half a minute.
using UnityEngine;

public static class Host
{
	/// <summary>
	/// Clears the scene, then adds a player at the origin and the GameManager.
	/// </summary>
	public static GameManager createScene()
	{
		GameObject.scene.Clear();

		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.AddComponent<Rigidbody2D>();
		player.AddComponent<CircleCollider2D>();

		GameObject manager = new GameObject("GameManager");
		manager.AddComponent<AudioSource>();
		return manager.AddComponent<GameManager>();
	}

	public static void Main()
	{
		createScene();
		for (int frame = 0; frame < 30 * 60; frame++)
			Engine.frame(1.0f / 60.0f);
	}
}
