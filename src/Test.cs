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

	private static int slotIDOffset = 5;

	private static int minSlots = 33 - Test.slotIDOffset;

	public GameObject[] HotbarObjects;


	private void Start()
	{
		Test.sView = this.view;
		Test.sDPadBackground = this.DPadBackround;
		Test.sOtherUISolids = this.OtherUISolids;
		RectTransform rectTransform = (RectTransform)this.SlotsContainerObject.transform;
		RectTransform rectTransform2 = (RectTransform)this.SlotsInnerObject.transform;
		RectTransform rectTransform3 = (RectTransform)this.SlotPrefab.transform;
		float num = rectTransform.rect.width + 2f - 1f;
		float num2 = rectTransform3.sizeDelta.x + 1f;
		float num3 = rectTransform3.sizeDelta.y + 1f;
		int num4 = Mathf.FloorToInt(num / num2);
		float num5 = num - 5f - ((float)num4 * num2 - 1f);
		float num6 = num5 / (float)(num4 - 1);
		float num7 = num2 + num6;
		int num8 = Mathf.CeilToInt((float)Test.minSlots / (float)num4);
		int num9 = num4 * num8;
		Inventory.invSlots = new GameObject[Test.slotIDOffset + num9];
		for (int i = 0; i < this.HotbarObjects.Length; i++)
		{
			Inventory.invSlots[i] = this.HotbarObjects[i];
		}
		float num10 = 4f + (float)num8 * num3;
		for (int j = 0; j < num8; j++)
		{
			float num11 = num10 - (float)j * num3 - num2 - 4f;
			for (int k = 0; k < num4; k++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.SlotPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
				gameObject.transform.SetParent(this.SlotsInnerObject.transform);
				RectTransform rectTransform4 = (RectTransform)gameObject.transform;
				float num12 = 2f + (float)k * num7 - num / 2f + num2 / 2f;
				rectTransform4.localPosition = new Vector3(num12, num11, 0f);
				rectTransform4.localScale = new Vector3(1f, 1f, 1f);
				Test.slotIDOffset++;
				Inventory.invSlots[Test.slotIDOffset - 1] = gameObject;
				gameObject.name = Test.slotIDOffset.ToString();
			}
		}
		rectTransform2.sizeDelta = new Vector2(rectTransform2.sizeDelta.x, num10);
		Crafting.CraftingList = this.CraftingList;
		Inventory.UpdateInvSlots();
		Crafting.Init();
		Crafting.UpdateRecipes();
		if (Application.platform != RuntimePlatform.WindowsEditor)
		{
			appnextAndroid.showPopupInActivity("APPNEXT_PLACEMENT_ID");
		}
	}


	private void OnPostRender()
	{
		Chunk.CombineUncombinedChunks();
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
		if (pauseStatus)
		{
			MainMenu.SaveGame();
		}
	}
}
