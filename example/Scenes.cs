/*
 * Builds each scene's objects in code and registers the builders with Engine under "menu",
 * "loading" and "game", so Engine.Load runs one of them on a fresh object list. Each builder
 * creates GameObjects carrying the behaviour that drives the scene and fills that behaviour's
 * public fields with the UI objects, materials, meshes and prefabs it uses. Ui is the shared
 * helper: it makes a RectTransform object, adds the given components, parents it and sizes it.
 * Panels that start hidden are made first and deactivated afterwards, so the first frame sees them
 * closed.
 */
using UnityEngine;
using UnityEngine.UI;

// The three scenes as the Unity editor holds them, built in code; art is a blank placeholder.
public static class Scenes {
	public static void Register() {
		// These keys must match the names passed to Engine.Load; Program loads "menu" first.
		Engine.scenes["menu"] = Menu;
		Engine.scenes["loading"] = Loading;
		Engine.scenes["game"] = Game;
	}

	static void Menu() {
		// The menu behaviour sits on the camera, which is placed at (8.5, 45, -11.5) and tilted 30
		// degrees about x.
		GameObject camera = new GameObject("MainCamera", typeof(Camera), typeof(MainMenu));
		camera.transform.position = new Vector3(8.5f, 45f, -11.5f);
		camera.transform.eulerAngles = new Vector3(30f, 0f, 0f);
		MainMenu menu = camera.GetComponent<MainMenu>();
		menu.TexturesMaterial = new Material();
		menu.TexturesClouds = new Material();
		menu.MainMenuButtons = Ui("MainMenuButtons", null);
		menu.OptionsPanel = Ui("OptionsPanel", null);
		// Ui leaves every object active, so these panels are switched off afterwards and only
		// MainMenuButtons shows at start.
		menu.OptionsPanel.SetActive(false);
		menu.DeleteWorldPanel = Ui("DeleteWorldPanel", null);
		menu.DeleteWorldPanel.SetActive(false);
		menu.TimeDisplayObject = Ui("TimeDisplay", null, typeof(Text));
		// These are the kind of objects Block.GenerateIcons takes: faces with a MeshFilter whose
		// uv it overwrites, plus an object with a Camera.
		menu.CubeRenderLeft = CubeFace("CubeRenderLeft");
		menu.CubeRenderRight = CubeFace("CubeRenderRight");
		menu.CubeRenderTop = CubeFace("CubeRenderTop");
		menu.CubeRenderCamera = new GameObject("CubeRenderCamera", typeof(Camera));
	}

	static void Loading() {
		new GameObject("MainCamera", typeof(Camera));
		GameObject go = Ui("Loading", null, typeof(Loading));
		Loading loading = go.GetComponent<Loading>();
		loading.LoadingDotsObject = Ui("LoadingDots", go.transform);
		// The dot is built and then taken out of the scene by Engine.Prefab, so it gets no
		// messages until it is copied.
		loading.LoadingDotPrefab = Engine.Prefab(Ui("LoadingDot", null, typeof(Image)));
		loading.DotFinishedSprite = Blank();
	}

	static void Game() {
		// Test sits on the camera and Controls on the canvas, and test.view points back at the
		// camera object.
		GameObject camera = new GameObject("MainCamera", typeof(Camera), typeof(Test));
		GameObject canvas = Ui("Canvas", null, typeof(Controls));
		Test test = camera.GetComponent<Test>();
		Controls controls = canvas.GetComponent<Controls>();
		test.view = camera;

		GameObject full = Ui("FullInventory", canvas.transform);
		controls.FullInventoryObject = full;
		controls.InventoryInventoryObject = Ui("InventoryTab", full.transform);
		test.SlotsContainerObject = Ui("SlotsContainer", controls.InventoryInventoryObject.transform, 560, 300);
		test.SlotsInnerObject = Ui("SlotsInner", test.SlotsContainerObject.transform);
		controls.InventoryCraftingObject = Ui("CraftingTab", full.transform);
		test.CraftingList = Ui("CraftingList", controls.InventoryCraftingObject.transform);
		controls.InventoryRewardsObject = Ui("RewardsTab", full.transform);
		controls.ButtonSelectInventoryObject = Ui("ButtonInventory", full.transform, 0, 0, typeof(Button));
		controls.ButtonSelectCraftingObject = Ui("ButtonCrafting", full.transform, 0, 0, typeof(Button));
		controls.ButtonSelectRewardsObject = Ui("ButtonRewards", full.transform, 0, 0, typeof(Button));
		// The inventory tab starts selected: its button is disabled, the other two tabs are
		// hidden, and then the whole inventory is closed.
		controls.ButtonSelectInventoryObject.GetComponent<Button>().interactable = false;
		controls.InventoryCraftingObject.SetActive(false);
		controls.InventoryRewardsObject.SetActive(false);
		full.SetActive(false);

		controls.AliveUIObject = Ui("AliveUI", canvas.transform);
		test.DPadBackround = Ui("DPad", controls.AliveUIObject.transform, 300, 300);
		// Centred at (150, 150), the 300 by 300 pad spans 0 to 300 on both axes.
		test.DPadBackround.transform.position = new Vector3(150, 150, 0);
		// The hotbar is 5 slots of 81 = 405 wide and 81 high. It is centred at x = Screen.width /
		// 2, which is 640 at the default width.
		GameObject hotbar = Ui("Hotbar", controls.AliveUIObject.transform, 5 * 81, 81);
		hotbar.transform.position = new Vector3(Screen.width / 2, 50, 0);
		test.OtherUISolids = new GameObject[] { hotbar };
		controls.CoolDownObject = Ui("CoolDown", controls.AliveUIObject.transform, 0, 0, typeof(Image));
		controls.DeadUIObject = Ui("DeadUI", canvas.transform);
		controls.DeadUIObject.SetActive(false);

		// The slot gets Name, Amount and Image children and is then removed from the scene by
		// Engine.Prefab; the five hotbar slots are copies of it.
		GameObject slot = Ui("Slot", null, 80, 80, typeof(InventorySlot));
		Ui("Name", slot.transform, 0, 0, typeof(Text));
		Ui("Amount", slot.transform, 0, 0, typeof(Text));
		Ui("Image", slot.transform, 0, 0, typeof(Image));
		test.SlotPrefab = Engine.Prefab(slot);
		test.HotbarObjects = new GameObject[5];
		for (int i = 0; i < 5; i++) {
			GameObject hotbarSlot = Object.Instantiate<GameObject>(slot, Vector3.zero, Quaternion.identity);
			// The copies are named "1" to "5".
			hotbarSlot.name = (i + 1).ToString();
			hotbarSlot.transform.SetParent(hotbar.transform);
			// (i - 2) * 81 gives -162, -81, 0, 81 and 162, which centres the five slots on the
			// hotbar.
			hotbarSlot.transform.localPosition = new Vector3((i - 2) * 81, 0, 0);
			test.HotbarObjects[i] = hotbarSlot;
		}
	}

	/// <summary>
	/// The cast to RectTransform relies on the object being created with typeof(RectTransform).
	/// Width and height stay 0 unless they are given.
	/// </summary>
	static GameObject Ui(string name, Transform parent, float width = 0, float height = 0, params System.Type[] components) {
		GameObject go = new GameObject(name, typeof(RectTransform));
		foreach (System.Type type in components) {
			go.AddComponent(type);
		}
		go.transform.SetParent(parent);
		((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
		return go;
	}

	/// <summary>
	/// Because components is params, a call such as Ui("x", p, typeof(Text)) binds to this overload
	/// and gets size 0 by 0.
	/// </summary>
	static GameObject Ui(string name, Transform parent, params System.Type[] components) {
		return Ui(name, parent, 0, 0, components);
	}

	static GameObject CubeFace(string name) {
		GameObject go = new GameObject(name, typeof(MeshFilter));
		Mesh mesh = go.GetComponent<MeshFilter>().mesh;
		// A unit quad in the XY plane with corners (0,0), (0,1), (1,0) and (1,1), drawn as
		// triangles 0-1-2 and 2-1-3. Its uv starts at zero and is filled for each block by
		// GenerateIcons.
		mesh.vertices = new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0) };
		mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
		mesh.uv = new Vector2[4];
		return go;
	}

	static Sprite Blank() {
		// A blank 16 by 16 texture with its pivot at the centre.
		return Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
	}
}
