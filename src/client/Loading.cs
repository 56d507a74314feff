/*
 * Drives the loading scene across frames. Start sizes the chunk grid and lays out one progress dot
 * per column of the view. On the second frame Update prepares the world, loading a save or
 * generating and saving a new one, and caches the view bounds. Each later frame builds faces for
 * one x row of chunks and fills one dot. Once every row is done, it places the spawn position
 * above the highest block at the spawn column, sets that block to bedrock and loads the game
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour {

	public GameObject LoadingDotsObject;
    public GameObject LoadingDotPrefab;

    public Sprite DotFinishedSprite;

    private GameObject[] LoadingDots;

    private int tick;
    private int rowIndex;

	private static int row;
	private static int viewXMax;
	private static int viewZMin;
	private static int viewZMax;
	private static int viewXSize;
	private static long loadTime = 0;

	void Start () {
		tick = 0;

		World.chunks = new Chunk[World.normalChunksX, World.normalChunksZ];
		viewXSize = World.GetViewXSize();

        // Centres the dot row: with 5 dots spaced 25 apart the parent shifts by -50, so the dots
        // sit from -50 to 50.
        LoadingDotsObject.transform.localPosition = new Vector2((viewXSize - 1) * -25f / 2, -70);
        LoadingDots = new GameObject[viewXSize];
        for (int a = 0; a < LoadingDots.Length; a++) {
        	GameObject dot = Instantiate(LoadingDotPrefab, Vector3.zero, Quaternion.identity);
	        dot.transform.SetParent(LoadingDotsObject.transform);
	        RectTransform rectTransform = (RectTransform) dot.transform;
	        rectTransform.localPosition = new Vector2(a * 25, 0);
        	LoadingDots[a] = dot;
        }
    }

	void Update () {
		// Heavy work starts on the second frame, so the first frame is drawn with the empty dots
		// before PrepareWorld blocks.
		if (tick == 1) {
			PrepareWorld();
			viewXMax = World.GetViewXMax();
			viewZMin = World.GetViewZMin();
			viewZMax = World.GetViewZMax();
			viewXSize = World.GetViewXSize();
			row = World.GetViewXMin();
		}
		if (tick > 0) {
			if (row <= viewXMax) {
				long time = MainMenu.TimeMillis();
				BuildFaces (row);
				loadTime += MainMenu.TimeMillis() - time;
                LoadingDots[rowIndex].GetComponent<Image>().sprite = DotFinishedSprite;
                rowIndex++;
				row++;
				
			}
			if (row > viewXMax) {
				Debug.Log(loadTime + "ms to build faces");
				int y = World.GetHighestBlock(MainMenu.spawnX, MainMenu.spawnZ);
				MainMenu.spawnPos = new Vector3(MainMenu.spawnX, y + 1, MainMenu.spawnZ);
				World.SetBlock(MainMenu.spawnX, y, MainMenu.spawnZ, Block.BEDROCK);
				SceneManager.LoadScene("game");
			}
		}
		tick++;
	}

	public static void PrepareWorld() {
		long time;
		if (MainMenu.GameExists()) {
			time = MainMenu.TimeMillis();
			MainMenu.LoadGame();
			Debug.Log(MainMenu.TimeMillis() - time + "ms to load world");
		} else {
			Debug.Log("Generating World");
			time = MainMenu.TimeMillis();
			Player.local.pos = new Vector3(MainMenu.spawnX, 0, MainMenu.spawnZ);
			World.Generate();
			// Places the player one above the highest block at the spawn column after generation.
			Player.local.pos.y = World.GetHighestBlock(MainMenu.spawnX, MainMenu.spawnZ) + 1;
			Debug.Log(MainMenu.TimeMillis() - time + "ms to generate world");
			// Uses the raw setter, so no inventory slots are redrawn during loading.
			Inventory.SetAmountRaw(Block.PICK_STONE, 1);
			time = MainMenu.TimeMillis();
			MainMenu.SaveGame();
			Debug.Log(MainMenu.TimeMillis() - time + "ms to offload world");
		}
	}

	public static void BuildFaces(int row) {
		// Only chunks that report CanBuildFaces get their faces built.
		for (int z = viewZMin; z <= viewZMax; z++) {
			if (World.chunks[row, z].CanBuildFaces()) {
				World.chunks[row, z].BuildFaces(true);
			}
		}
	}

}
