/*
 * Runs the main menu scene. On start it builds a 3x3 grid of chunks with one generated center
 * chunk, and OnPostRender draws that chunk every frame while orbiting the camera around it. It
 * also counts down a play-time timer that decides whether ads are shown. It owns the save format:
 * Serialize writes World.chunks, the inventory and the local player into one byte array in a fixed
 * order, and Deserialize reads that order back, branching on the stored version. SaveGame takes
 * that snapshot on the calling thread and writes it on a background thread through a temp file.
 * Start must run before any save or load, because it sets the file paths.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System.IO;
using System;
using System.Threading;

public class MainMenu : MonoBehaviour {

    public static readonly int actualVersion = 1;    //Version 0 = b1, Version 1 = b2 (block data added)
    public static int readVersion = 0;  //The version of the data that is being read while loading

    //******************************************
    //DATA FOR SAVING
    private static string fileName = "world1.dat";
	private static string fileGeneralName = "data.dat";
	/// <summary>
	/// The same temp path is reused, one after the other, for the world bytes and then for the
	/// timer bytes during a save.
	/// </summary>
	private static string tempFileName = "tempFile.dat";

	private static string gamePath;
	private static string filePath;
	private static string file;
	private static string fileGeneral;
	private static string tempFile;
	public Material TexturesMaterial;
	public Material TexturesClouds;
	public static Material blockTextures;
	public static Material cloudTextures;
	/// <summary>
	/// Seconds of play left before ads stop: 90 * 60 = 5400. FixedUpdate lowers it and it is
	/// allowed to go negative. It is stored as a four-byte float in the general data file.
	/// </summary>
	public static float timeBeforeAdRemoval = 90 * 60f;
	private static object saveGameLock = new object();
	/// <summary>
	/// Guarded by saveGameLock. It is volatile because the save thread clears it while the main
	/// thread reads it.
	/// </summary>
	private static volatile bool savingGame = false;

    public GameObject MainMenuButtons;
    public GameObject OptionsPanel;
    public GameObject DeleteWorldPanel;
	public GameObject TimeDisplayObject;

	public static Vector3 spawnPos;
	public static int spawnX = 515;
	public static int spawnZ = 548;

	/// <summary>
	/// An angle in radians, used by OnPostRender for the camera orbit.
	/// </summary>
	private static float mainmenuChunkSpin = 0;

	// INVENTORY IN-BUILD!
	public GameObject CubeRenderLeft;
	public GameObject CubeRenderRight;
	public GameObject CubeRenderTop;
	public GameObject CubeRenderCamera;

	public void StartGame(){
		Block.GenerateIcons (CubeRenderLeft, CubeRenderRight, CubeRenderTop, CubeRenderCamera);
		SceneManager.LoadScene ("loading");
	}

	void Start() {
		Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID");

		// These paths are static, so LoadGame, SaveGame and GameExists depend on Start having run
		// at least once.
		gamePath = Application.persistentDataPath + "/";
		filePath = gamePath + "worlds/skyblock/";
		file = filePath + fileName;
		fileGeneral = filePath + fileGeneralName;
		tempFile = filePath + tempFileName;

		long time = MainMenu.TimeMillis ();

		blockTextures = TexturesMaterial;
		cloudTextures = TexturesClouds;

		Block.Init ();
		Clouds.BuildCloudFaces ();
		// Only the center cell is generated. The eight cells around it are filled with air, so the
		// grid has no null chunk around the displayed one.
		World.chunks = new Chunk[3, 3];
		FillChunkWithAir (0, 0);
		FillChunkWithAir (0, 1);
		FillChunkWithAir (0, 2);
		FillChunkWithAir (1, 0);
		FillChunkWithAir (1, 2);
		FillChunkWithAir (2, 0);
		FillChunkWithAir (2, 1);
		FillChunkWithAir (2, 2);
		Chunk chunk = new Chunk (1, 1);
		World.chunks [1, 1] = chunk;
		chunk.Generate (true);
		int tx = 24, tz = 24;
		// The tree is placed one block above the highest block at (24, 24), so it stands on the
		// surface.
		int th = World.GetHighestBlock(tx, tz)+1;
		World.PlaceTree (tx, th, tz, Block.OAK_LOG, Block.OAK_LEAF);
		chunk.PopulateOres (Block.ORE_COPPER, 0.001f, 32);
		chunk.PopulateOres (Block.ORE_IRON, 0.001f, 32);
		chunk.PopulateOres (Block.ORE_GOLD, 0.001f, 32);
		chunk.PopulateOres (Block.ORE_DIAMOND, 0.001f, 32);
		// The height map is recomputed after the tree and ores have changed blocks, and before the
		// faces are built from them.
		World.chunks [1, 1].CalculateHeightMap ();
		chunk.BuildFaces (true);
		Chunk.CombineUncombinedChunks ();
		Debug.Log ("" + (MainMenu.TimeMillis () - time) + "ms to prepare main menu chunk.");

		// Reads the first four bytes as a float. If the file is absent, the 5400 default stays.
		if (File.Exists (fileGeneral)) {
			timeBeforeAdRemoval = BitConverter.ToSingle (File.ReadAllBytes (fileGeneral), 0);
		}

		// Creates a local player at the origin, so Serialize and Deserialize have a Player.local
		// to read from or write into.
		Player.local = new Player (Vector3.zero);
	}

	/// <summary>
	/// Example: 125.5 left gives mins = 2 and secs = floor(5.5) = 5, shown as "2:05". At -3, mins =
	/// floor(-0.05) = -1 and secs = -3; both clamp to 0, giving "0:00".
	/// </summary>
	void FixedUpdate() {
		timeBeforeAdRemoval -= Time.fixedDeltaTime;
		int mins = Mathf.FloorToInt (timeBeforeAdRemoval / 60f);
		if (mins < 0) mins = 0;
		int secs = Mathf.FloorToInt (timeBeforeAdRemoval % 60f);
		if (secs < 0) secs = 0;
		string strSecs = ""+secs;
		// Single-digit seconds get a leading zero.
		if (strSecs.Length <= 1)
			strSecs = "0" + strSecs;
		TimeDisplayObject.GetComponent<Text>().text = mins + ":" + strSecs;
	}

	void Update() {
		// Advances 0.5 radians per second, so one full orbit takes about 2π / 0.5 ≈ 12.6 seconds.
		mainmenuChunkSpin += Time.deltaTime*0.5f;
	}

	/// <summary>
	/// Creates the chunk, registers it at [x, z] and sets every cell to the AIR block id.
	/// </summary>
	private static void FillChunkWithAir(int x, int z) {
		Chunk chunk = new Chunk (x, z);
		World.chunks [x, z] = chunk;
		for (int cx = 0; cx < Chunk.chunkWidth; cx++) {
			for (int cy = 0; cy < Chunk.chunkHeight; cy++) {
				for (int cz = 0; cz < Chunk.chunkWidth; cz++) {
					chunk.blocks [cx, cy, cz] = Block.AIR.id;
				}
			}
		}
	}

	void OnPostRender() {
		blockTextures.SetPass (0);
		Chunk chunk = World.chunks [1, 1];
		Graphics.DrawMeshNow (chunk.mesh, Vector3.zero, Quaternion.identity);
		// The camera circles the point (8.5, 8.5) at radius 20. At spin 0 it sits at (8.5, -11.5)
		// with yaw 0, facing +z toward the center.
		float calcX = 8.5f - Mathf.Sin (mainmenuChunkSpin) * 20f;
		float calcZ = 8.5f - Mathf.Cos (mainmenuChunkSpin) * 20f;
		Camera.main.transform.position = new Vector3 (calcX, Camera.main.transform.position.y, calcZ);
		// The spin is converted from radians to degrees, so the yaw keeps pace with the orbit
		// position.
		Camera.main.transform.eulerAngles = new Vector3 (Camera.main.transform.eulerAngles.x, mainmenuChunkSpin/Mathf.PI*180f, Camera.main.transform.eulerAngles.z);

		cloudTextures.SetPass (0);
		Clouds.Draw ();
	}

	public void Options(bool open) {
		if (open) {
			MainMenuButtons.SetActive (false);
			OptionsPanel.SetActive (true);
		} else {
			MainMenuButtons.SetActive (true );
			OptionsPanel.SetActive (false);
		}
		// The delete-confirmation panel is hidden whether the options are opened or closed.
		DeleteWorldPanel.SetActive (false);
	}

	public void DeleteWorld() {
		DeleteWorldPanel.SetActive (true);
	}

	public void CancelDeleteWorld() {
		DeleteWorldPanel.SetActive (false);
	}

	public void ConfirmDeleteWorld() {
		// Only the world file is removed. The general data file, and with it the ad timer, is
		// kept.
		File.Delete (file);
		Debug.Log ("World Deleted!!");
		Options (false);
	}

	public static long TimeMillis() {
		// Milliseconds since the Unix epoch in UTC. It is used here only for timing differences.
		TimeSpan t = (DateTime.UtcNow - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		return (long)t.TotalMilliseconds;
	}

	public static bool GameExists() {
		return File.Exists (file);
	}

	public static void LoadGame() {
		Debug.Log ("Loading Game");
		Deserialize (File.ReadAllBytes (file));
	}

	/// <summary>
	/// Returns false without saving while a save is in flight. Serialize() runs on the calling
	/// thread before the thread starts, so the thread only writes an already finished byte array.
	/// </summary>
	public static bool SaveGame() {
		lock (saveGameLock) {
			if (!savingGame) {
				savingGame = true;
				Thread saveThread = new Thread (DoActualSaveGame);
				saveThread.Priority = System.Threading.ThreadPriority.Lowest;
				saveThread.Start (Serialize ());
				return true;
			} else {
				Debug.Log ("Couldn't save game, game already saving!");
				return false;
			}
		}
	}

	/// <summary>
	/// Takes the same lock, so it waits until SaveGame has released it after starting this thread.
	/// </summary>
	private static void DoActualSaveGame(object data) {
		lock (saveGameLock) {
			try {
			Debug.Log ("Saving Game: " + file);
			if (!Directory.Exists (filePath)) {
				Directory.CreateDirectory (filePath);
			}
			if (File.Exists (tempFile)) {
				File.Delete (tempFile);
			}
			// The world bytes go fully into the temp file first. The old world file is deleted and
			// replaced only after that write succeeds.
			File.WriteAllBytes (tempFile, (byte[])data);
			System.IO.File.Delete (file);
			System.IO.File.Move (tempFile, file);
			// The timer is then saved the same way, reusing the now-free temp path.
			System.IO.File.WriteAllBytes (tempFile, BitConverter.GetBytes(timeBeforeAdRemoval));
			System.IO.File.Delete (fileGeneral);
			System.IO.File.Move (tempFile, fileGeneral);

			Debug.Log ("Game Saved");
			} finally {
				// Cleared in finally so an IO exception does not block every later save. The
				// exception itself still escapes on the save thread.
				savingGame = false;
			}
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) { //Just pausing
			// On pause, the timer is written straight to the general file, without the temp-file
			// step.
			File.WriteAllBytes (fileGeneral, BitConverter.GetBytes(timeBeforeAdRemoval));
		}
	}

	private static byte[] Serialize() {
		//Create data array
		int blockDataChunks = 0;
		foreach (Chunk chunk in World.chunks) {
			if (chunk != null && chunk.blockData != null) {
				blockDataChunks++;
			}
		}
		// An upper-bound buffer size. The terms cover blocks (payload plus 12 dimension bytes) for
		// every cell, blockData for each chunk that has it, and two 2D arrays per cell. The 65536
		// spare bytes cover the header, flags, inventory and player. It assumes the arrays match
		// the Chunk size constants, and the result is trimmed to offset at the end.
		int bytesSize =	(World.chunks.GetLength(0) * World.chunks.GetLength(1) * (Chunk.chunkWidth * Chunk.chunkWidth * Chunk.chunkHeight + 12)) +
						(blockDataChunks * (Chunk.chunkWidth * Chunk.chunkWidth * Chunk.chunkHeight + 12)) +
						(World.chunks.GetLength(0) * World.chunks.GetLength(1) * (Chunk.chunkWidth * Chunk.chunkWidth + 8 + 1)) +
						(World.chunks.GetLength(0) * World.chunks.GetLength(1) * (Chunk.chunkWidth * Chunk.chunkWidth + 8 + 1)) +
						65536;
		byte[] data = new byte[bytesSize];
		int offset = 0;

		// Header: version int, then the grid's x and z sizes as ints, 12 bytes in all.
		AddToBytesArray (data, BitConverter.GetBytes(actualVersion), ref offset);

		AddToBytesArray (data, BitConverter.GetBytes(World.chunks.GetLength(0)), ref offset);
		AddToBytesArray (data, BitConverter.GetBytes(World.chunks.GetLength(1)), ref offset);

		for (int cx = 0; cx < World.chunks.GetLength (0); cx++) {
			for (int cz = 0; cz < World.chunks.GetLength (1); cz++) {
				if (World.chunks [cx, cz] != null) {
					// Three one-byte flags are written per cell, even for a null chunk, so the
					// reader can always step through the same positions.
					AddToBytesArray (data, BitConverter.GetBytes(World.chunks [cx, cz].isGenerated), ref offset);
					AddToBytesArray (data, BitConverter.GetBytes(World.chunks [cx, cz].isFinalGenerated), ref offset);
					AddToBytesArray (data, BitConverter.GetBytes(World.chunks [cx, cz].blockData != null), ref offset);
					// blocks, heightMap and biomes are written only for generated chunks, and
					// blockData only when its flag is true. The reader uses the same flags to
					// decide what follows.
					if (World.chunks [cx, cz].isGenerated) {
						Serialize3DByteArray (data, World.chunks [cx, cz].blocks, ref offset);
						Serialize2DByteArray (data, World.chunks [cx, cz].heightMap, ref offset);
						Serialize2DByteArray (data, World.chunks [cx, cz].biomes, ref offset);
					}
					if (World.chunks [cx, cz].blockData != null) {
						Serialize3DByteArray (data, World.chunks [cx, cz].blockData, ref offset);
					}
				} else {
					AddToBytesArray (data, BitConverter.GetBytes (false), ref offset);
					AddToBytesArray (data, BitConverter.GetBytes (false), ref offset);
					AddToBytesArray (data, BitConverter.GetBytes (false), ref offset);
				}
			}
		}

		// An int count, then one pair of int id and int amount for each stack.
		List<ItemStack> stacks = Inventory.GetItems ();
		AddToBytesArray (data, BitConverter.GetBytes(stacks.Count), ref offset);
		for (int i = 0; i < stacks.Count; i++) {
			ItemStack cStack = stacks [i];
			int id = cStack.type.id;
			int quantity = cStack.amount;

			AddToBytesArray (data, BitConverter.GetBytes(id), ref offset);
			AddToBytesArray (data, BitConverter.GetBytes(quantity), ref offset);
		}

		// Eight floats follow: position, velocity, pitch and yaw, 32 bytes in all.
		AddToBytesArray (data, BitConverter.GetBytes(Player.local.pos.x), ref offset);
		AddToBytesArray (data, BitConverter.GetBytes(Player.local.pos.y), ref offset);
		AddToBytesArray (data, BitConverter.GetBytes(Player.local.pos.z), ref offset);
		AddToBytesArray (data, BitConverter.GetBytes(Player.local.vel.x), ref offset);
		AddToBytesArray (data, BitConverter.GetBytes(Player.local.vel.y), ref offset);
		AddToBytesArray (data, BitConverter.GetBytes(Player.local.vel.z), ref offset);
		AddToBytesArray (data, BitConverter.GetBytes(Player.local.pitch), ref offset);
		AddToBytesArray (data, BitConverter.GetBytes(Player.local.yaw), ref offset);

		// Trims the oversized buffer to the bytes actually written.
		byte[] finalData = new byte[offset];
		Array.Copy (data, finalData, offset);

		return finalData;
	}

	private static void Deserialize(byte[] data) {

		int offset = 0;

		readVersion = BitConverter.ToInt32 (data, offset);
		Debug.Log ("Loading Game, readVersion: " + readVersion);
		offset += 4; //4

		int sx = BitConverter.ToInt32 (data, offset);
		offset += 4; //8
		int sz = BitConverter.ToInt32 (data, offset);
		offset += 4; //12

		// The grid is rebuilt from the stored sizes and replaces the menu's 3x3 grid.
		World.chunks = new Chunk[sx, sz];

		for (int cx = 0; cx < sx; cx++) {
			for (int cz = 0; cz < sz; cz++) {
				Chunk chunk = new Chunk (cx, cz);
				chunk.isGenerated = BitConverter.ToBoolean (data, offset);
				offset += 1;
				chunk.isFinalGenerated = BitConverter.ToBoolean (data, offset);
				offset += 1;

				bool blockDataExists = false;
				// Version 0 data has no blockData flag, so those files use two flag bytes per cell
				// instead of three.
				if (readVersion >= 1) {
					blockDataExists = BitConverter.ToBoolean (data, offset);
					offset += 1;
				}

				if (chunk.isGenerated) {
					chunk.blocks = Deserialize3DByteArray (data, ref offset);
					chunk.heightMap = Deserialize2DByteArray (data, ref offset);
					chunk.biomes = Deserialize2DByteArray (data, ref offset);
					// Only generated chunks are put into the grid. Other cells remain null.
					World.chunks [cx, cz] = chunk;
				}

				if (blockDataExists) {
					chunk.blockData = Deserialize3DByteArray (data, ref offset);
				}
			}
		}

		int inventoryStacks = BitConverter.ToInt32 (data, offset);
		offset += 4;

		// The inventory is reset before stored amounts are applied, so items from the current
		// session do not carry over.
		Inventory.order = new List<Block> ();
		Inventory.quantities = new int[256];

		for (int i = 0; i < inventoryStacks; i++) {
			int id = BitConverter.ToInt32 (data, offset);
			offset += 4;
			int quantity = BitConverter.ToInt32 (data, offset);
			offset += 4;
			// The stored id indexes Block.fromID directly.
			Inventory.SetAmountRaw (Block.fromID [id], quantity);
		}

		float x = BitConverter.ToSingle (data, offset);
		offset += 4;
		float y = BitConverter.ToSingle (data, offset);
		offset += 4;
		float z = BitConverter.ToSingle (data, offset);
		offset += 4;
		float xv = BitConverter.ToSingle (data, offset);
		offset += 4;
		float yv = BitConverter.ToSingle (data, offset);
		offset += 4;
		float zv = BitConverter.ToSingle (data, offset);
		offset += 4;
		float pitch = BitConverter.ToSingle (data, offset);
		offset += 4;
		float yaw = BitConverter.ToSingle (data, offset);
		offset += 4;
		// The values are applied to the existing Player.local, not to a new player.
		Player.local.pos = new Vector3 (x, y, z);
		Player.local.vel = new Vector3 (xv, yv, zv);
		Player.local.pitch = pitch;
		Player.local.yaw = yaw;
	}

	/// <summary>
	/// Format: two int dimensions, then one byte per cell with z varying fastest. For example, a
	/// 16x16 map takes 8 + 256 bytes.
	/// </summary>
	private static void Serialize2DByteArray(byte[] mainData, byte[,] data, ref int offset) {
		int szx = data.GetLength (0);
		int szz = data.GetLength (1);

		byte[] dx = BitConverter.GetBytes (szx);
		byte[] dz = BitConverter.GetBytes (szz);

		AddToBytesArray (mainData, dx, ref offset);
		AddToBytesArray (mainData, dz, ref offset);

		for (int x = 0; x < szx; x++) {
			for (int z = 0; z < szz; z++) {
				mainData [offset++] = data [x, z];
			}
		}
	}

	/// <summary>
	/// Format: three int dimensions, then bytes in x, y, z order with z fastest. For a 2x3x4 array,
	/// cell [1,2,3] lands at payload index 1*12 + 2*4 + 3 = 23, after the 12-byte header.
	/// </summary>
	private static void Serialize3DByteArray(byte[] mainData, byte[,,] data, ref int offset) {
		int szx = data.GetLength (0);
		int szy = data.GetLength (1);
		int szz = data.GetLength (2);

		byte[] dx = BitConverter.GetBytes (szx);
		byte[] dy = BitConverter.GetBytes (szy);
		byte[] dz = BitConverter.GetBytes (szz);

		AddToBytesArray (mainData, dx, ref offset);
		AddToBytesArray (mainData, dy, ref offset);
		AddToBytesArray (mainData, dz, ref offset);

		for (int x = 0; x < szx; x++) {
			for (int y = 0; y < szy; y++) {
				for (int z = 0; z < szz; z++) {
					mainData [offset++] = data [x, y, z];
				}
			}
		}
	}

	/// <summary>
	/// Copies into mainData at startIndex and advances it. The buffer never grows, so the caller's
	/// size estimate must be large enough.
	/// </summary>
	private static void AddToBytesArray(byte[] mainData, byte[] newData, ref int startIndex) {
		for (int i = 0; i < newData.Length; i++) {
			mainData [i + startIndex] = newData [i];
		}
		startIndex += newData.Length;
	}

	/// <summary>
	/// The dimensions come from the data itself and are read in the same order Serialize2DByteArray
	/// wrote them.
	/// </summary>
	private static byte[,] Deserialize2DByteArray(byte[] mainData, ref int offset) {
		int szx = BitConverter.ToInt32 (mainData, offset);
		offset += 4;
		int szz = BitConverter.ToInt32 (mainData, offset);
		offset += 4;

		byte[,] data = new byte[szx, szz];

		for (int x = 0; x < szx; x++) {
			for (int z = 0; z < szz; z++) {
				data [x, z] = mainData [offset++];
			}
		}

		return data;
	}

	private static byte[,,] Deserialize3DByteArray(byte[] mainData, ref int offset) {
		int szx = BitConverter.ToInt32 (mainData, offset);
		offset += 4;
		int szy = BitConverter.ToInt32 (mainData, offset);
		offset += 4;
		int szz = BitConverter.ToInt32 (mainData, offset);
		offset += 4;

		byte[,,] data = new byte[szx, szy, szz];

		for (int x = 0; x < szx; x++) {
			for (int y = 0; y < szy; y++) {
				for (int z = 0; z < szz; z++) {
					data [x, y, z] = mainData [offset++];
				}
			}
		}

		return data;
	}

	public static void ShowAd() {
		// An ad is shown while the timer is zero or above. Once it goes negative, ads stop.
		if (timeBeforeAdRemoval >= 0) {
			ForceShowAd();
		} else {
			Debug.Log ("Ads disabled; player played enough");
		}
	}

	public static void ForceShowAd() {
		// Resets Test.timeSinceLastAd even when no ad is actually displayed.
		Test.timeSinceLastAd = 0;
		// Only the Windows editor skips the popup. Every other platform, including other editors,
		// calls it.
		if (Application.platform != RuntimePlatform.WindowsEditor) {
			appnextAndroid.showPopupInActivity ("YOUR_APPNEXT_PLACEMENT_ID");
		} else {
			Debug.Log ("[DISPLAY AD]/Ads disabled in editor.");
		}
	}

	public static void ShowVideoAdRaw() {
		// Calls Unity Ads with no placement argument.
		Advertisement.Show ();
		Debug.Log ("Ad shown");
	}
}
