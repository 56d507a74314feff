/*
 * Scene MonoBehaviour that copies inspector objects into statics read by Player's input code
 * (sView, sDPadBackground and sOtherUISolids). In Start it also builds the inventory slot grid and
 * registers every slot in Inventory.invSlots. After that it drives the per-frame world update, the
 * post-render drawing, a fixed-step autosave timer and saving on pause.
 */
using System;
using UnityEngine;

public class Test : MonoBehaviour
{
	public GameObject CraftingList;

	public GameObject SlotsContainerObject;

	public GameObject SlotsInnerObject;

	public GameObject SlotPrefab;

	public GameObject view;

	public GameObject DPadBackround;

	public GameObject[] OtherUISolids;

	public static readonly float timeBetweenAds = 120f;

	public static float timeSinceLastAd = 0f;

	public static readonly float timeBetweenAutosaves = 45f;

	public static float timeSinceLastAutosave = 0f;

	public static GameObject sView;

	public static GameObject sDPadBackground;

	public static GameObject[] sOtherUISolids;

	/// <summary>
	/// Count of slots before the grid, which starts at 5. Start raises it by one per created slot,
	/// so afterwards it equals the total slot count.
	/// </summary>
	private static int slotIDOffset = 5;

	/// <summary>
	/// Evaluated from the initial value of 5, giving 28 grid slots at minimum.
	/// </summary>
	private static int minSlots = 33 - Test.slotIDOffset;

	public GameObject[] HotbarObjects;


	private void Start()
	{
		Test.sView = this.view;
		Test.sDPadBackground = this.DPadBackround;
		Test.sOtherUISolids = this.OtherUISolids;
		RectTransform containerRect = (RectTransform)this.SlotsContainerObject.transform;
		RectTransform innerRect = (RectTransform)this.SlotsInnerObject.transform;
		RectTransform slotRect = (RectTransform)this.SlotPrefab.transform;
		// Worked layout: a 300-wide container and 40-wide slots give containerWidth 301, slotWidth
		// 41, 7 columns, spare 10, gap about 1.67, and ceil(28/7) = 4 rows, for 28 slots.
		float containerWidth = containerRect.rect.width + 2f - 1f;
		float slotWidth = slotRect.sizeDelta.x + 1f;
		float slotHeight = slotRect.sizeDelta.y + 1f;
		int columns = Mathf.FloorToInt(containerWidth / slotWidth);
		float spareWidth = containerWidth - 5f - (columns * slotWidth - 1f);
		float gap = spareWidth / (columns - 1);
		float columnStep = slotWidth + gap;
		int rows = Mathf.CeilToInt((float)Test.minSlots / columns);
		int slotCount = columns * rows;
		Inventory.invSlots = new GameObject[Test.slotIDOffset + slotCount];
		for (int i = 0; i < this.HotbarObjects.Length; i++)
		{
			Inventory.invSlots[i] = this.HotbarObjects[i];
		}
		float innerHeight = 4f + rows * slotHeight;
		for (int j = 0; j < rows; j++)
		{
			// Rows are laid out downward from the top of the inner area, one slotHeight apart.
			float y = innerHeight - j * slotHeight - slotWidth - 4f;
			for (int k = 0; k < columns; k++)
			{
				GameObject slot = UnityEngine.Object.Instantiate<GameObject>(this.SlotPrefab, Vector3.zero, Quaternion.identity);
				slot.transform.SetParent(this.SlotsInnerObject.transform);
				RectTransform slotTransform = (RectTransform)slot.transform;
				float x = 2f + k * columnStep - containerWidth / 2f + slotWidth / 2f;
				slotTransform.localPosition = new Vector3(x, y, 0f);
				slotTransform.localScale = new Vector3(1f, 1f, 1f);
				// The counter rises before storing, so the first grid slot goes to index 5 and is
				// named "6". Names therefore run one above the array index.
				Test.slotIDOffset++;
				Inventory.invSlots[Test.slotIDOffset - 1] = slot;
				slot.name = Test.slotIDOffset.ToString();
			}
		}
		// The inner area's height is set so it fits every row.
		innerRect.sizeDelta = new Vector2(innerRect.sizeDelta.x, innerHeight);
		Crafting.CraftingList = this.CraftingList;
		Inventory.UpdateInvSlots();
		Crafting.Init();
		Crafting.UpdateRecipes();
		if (Application.platform != RuntimePlatform.WindowsEditor)
		{
			// The ad popup is requested only outside the Windows editor.
			appnextAndroid.showPopupInActivity("APPNEXT_PLACEMENT_ID");
		}
	}


	private void OnPostRender()
	{
		Chunk.CombineUncombinedChunks();
		// SetPass(0) activates each material's first pass for the immediate draws that follow it.
		MainMenu.blockTextures.SetPass(0);
		World.Draw();
		MainMenu.cloudTextures.SetPass(0);
		Clouds.Draw();
	}


	private void Update()
	{
		Chunk.UpdateBuildFaceProgress();
		World.UpdateEveryFrame(Time.deltaTime);
	}


	private void FixedUpdate()
	{
		// timeSinceLastAd only accumulates here. Autosave runs once the timer passes 45 seconds
		// and then resets it to zero.
		Test.timeSinceLastAd += Time.fixedDeltaTime;
		Test.timeSinceLastAutosave += Time.fixedDeltaTime;
		if (Test.timeSinceLastAutosave > Test.timeBetweenAutosaves)
		{
			Test.timeSinceLastAutosave = 0f;
			MainMenu.SaveGame();
		}
		World.CustomUpdate(Time.fixedDeltaTime);
	}


	private void OnApplicationPause(bool pauseStatus)
	{
		// Saves only when the app is being paused, not when it resumes.
		if (pauseStatus)
		{
			MainMenu.SaveGame();
		}
	}
}
