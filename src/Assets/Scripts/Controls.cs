/*
 * Turns touch and button input into player actions and switches the in-game UI panels. Button
 * callbacks record the held direction button in the static dir. UseItem casts a ray from a
 * viewport point and either mines with a pickaxe or places the front inventory block. Mining is
 * gated by a shared cooldown that FixedUpdate counts down and draws as an image fill. Start copies
 * inspector objects into static fields, so it must run before FixedUpdate, Die or Respawn use
 * them.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Controls : MonoBehaviour {
	public GameObject FullInventoryObject;
	public GameObject InventoryInventoryObject;
	public GameObject InventoryCraftingObject;
	public GameObject InventoryRewardsObject;

	public GameObject ButtonSelectInventoryObject;
	public GameObject ButtonSelectCraftingObject;
	public GameObject ButtonSelectRewardsObject;

	public GameObject AliveUIObject;
	public GameObject DeadUIObject;

	public static GameObject sAliveUIObject;
	public static GameObject sDeadUIObject;

	public static float lookSensitivity = 3f;
	public static bool fullInvOpen = false;

	public GameObject CoolDownObject;
	private static GameObject CoolDownObjectStatic;
	public static float breakBlockCooldown = 0;
	public static float breakBlockCooldownMax = 1f;

	public static bool alive = true;

	public static string dir = string.Empty;

	public void ButtonDown(string button) {
		dir = button;
	}

	/// <summary>
	/// Clears dir only when the released button is the one stored, so letting go of an earlier
	/// button after pressing another keeps the newer direction.
	/// </summary>
	public void ButtonUp(string button) {
		if(dir == button) {
			dir = string.Empty;
		}
	}

	void Start () {
		Debug.Log(gameObject.name);
		Inventory.UpdateInvSlots();
		// Static copies let the static Die and the cooldown display reach scene objects; until
		// Start runs they are null.
		CoolDownObjectStatic = CoolDownObject;
		sAliveUIObject = AliveUIObject;
		sDeadUIObject = DeadUIObject;
	}

	void Update () {

	}

	void FixedUpdate () {
		// The cooldown drops by one physics step per call and is clamped at 0. The fill shows the
		// remaining fraction: with a max of 0.5 and 0.3 left, the fill is 0.6.
		breakBlockCooldown -= Time.fixedDeltaTime;
		if(breakBlockCooldown < 0) {
			breakBlockCooldown = 0;
		}
		Image img = CoolDownObjectStatic.GetComponent<Image>();
		img.fillAmount = breakBlockCooldown / breakBlockCooldownMax;
		// A max of zero or below would make the ratio meaningless, so the fill is forced to 0.
		if(breakBlockCooldownMax <= 0) {
			img.fillAmount = 0;
		}
	}

	/// <summary>
	/// Swaps a hit rose for a dandelion and back; any other block or a miss does nothing.
	/// </summary>
	public static void UseItem2(Vector2 touchPos) {
		Ray ray = Camera.main.ViewportPointToRay(touchPos);
		Raycast cast = Raycast.Cast(ray.origin, ray.direction, Player.local.reach);
		if(cast.hit) {
			if (World.GetBlock(cast.block) == Block.ROSE) {
				World.SetBlock(cast.block, Block.DANDELION);
				return;
			}
			if (World.GetBlock(cast.block) == Block.DANDELION) {
				World.SetBlock(cast.block, Block.ROSE);
				return;
			}
		}
	}

	public static void UseItem(Vector2 touchPos) {
		Ray ray = Camera.main.ViewportPointToRay(touchPos);
		Raycast cast = Raycast.Cast(ray.origin, ray.direction, Player.local.reach);
		if (cast.hit) {
			int hitblockx = (int) cast.block.x;
			int hitblocky = (int) cast.block.y;
			int hitblockz = (int) cast.block.z;
			// The placement target is the neighbour across the hit face: hitting (3,5,2) on face
			// (0,1,0) targets (3,6,2).
			int blockx = hitblockx + (int) cast.face.x;
			int blocky = hitblocky + (int) cast.face.y;
			int blockz = hitblockz + (int) cast.face.z;

			Block hitblock = World.GetBlock(hitblockx, hitblocky, hitblockz);
			Block block = null;
			// The held item is the first entry of Inventory.order; an empty inventory leaves it
			// null and nothing happens.
			if (Inventory.order.Count > 0) {
				block = Inventory.order[0];
			}
			if (block != null && block.canUse) {
				if(block.isPickaxe) {
					if(breakBlockCooldown <= 0) {
						int[] result = World.BreakBlock(hitblockx, hitblocky, hitblockz);
						int broken = result[0];
						// Broken blocks are added to the inventory; a block the player had none of
						// is moved to the second slot.
						if(broken > 0) {
							int amount = Inventory.GetAmount(hitblock);
							Inventory.SetAmount(hitblock, amount + broken);
							if(amount <= 0) {
								Inventory.BringToSecond(hitblock);
							}
							// Instantly breaking blocks start no cooldown.
							if(!hitblock.instantBreak) {
								breakBlockCooldown = block.mineSpeed;
								breakBlockCooldownMax = block.mineSpeed;
							}
						}
					}
				} else {
					// A crushable hit block is replaced in place rather than built against.
					if(hitblock.placeCrushable) {
						blockx = hitblockx;
						blocky = hitblocky;
						blockz = hitblockz;
					}

					// Solid blocks are refused when they would overlap the player's box; non-solid
					// ones skip the check.
					if (!block.solid || !Entity.AABB(Player.local.pos.x, Player.local.pos.y, Player.local.pos.z, Player.local.width, Player.local.height, Player.local.width, blockx, blocky, blockz, block)) {
						Block replacing = World.GetBlock(blockx, blocky, blockz);
						if(replacing.placeCrushable && World.PlaceBlock(blockx, blocky, blockz, block)) {
							// One item is spent only when PlaceBlock reports success.
							Inventory.SetAmount(block, Inventory.GetAmount(block) - 1);
						}
					}
				}
			}
		}
	}

	public void InventorySelectLocal(int index) {
		InventorySelect(index);
	}

	public static void InventorySelect(int index) {
		// The index is 1-based: 1 selects order[0].
		index -= 1;
		if(index < Inventory.order.Count) {
			Inventory.BringToFront(Inventory.order[index]);
		}
	}

	public void OpenFullInventory() {
		// Recipes are rebuilt only when flagged, not on every open.
		if(Crafting.requestRefresh) {
			Crafting.UpdateRecipes();
		}
		FullInventoryObject.SetActive(true);
		fullInvOpen = true;
	}

	public void CloseFullInventory() {
		FullInventoryObject.SetActive(false);
		fullInvOpen = false;
	}

	public void ToggleFullInventory() {
		if(fullInvOpen == true) {
			CloseFullInventory();
		} else {
			OpenFullInventory();
		}
	}

	/// <summary>
	/// Each Select method shows one tab and disables that tab's own button.
	/// </summary>
	public void SelectInventory() {
		InventoryInventoryObject.SetActive(true);
		InventoryCraftingObject.SetActive(false);
		InventoryRewardsObject.SetActive(false);
		ButtonSelectInventoryObject.GetComponent<Button>().interactable = false;
		ButtonSelectCraftingObject.GetComponent<Button>().interactable = true;
		ButtonSelectRewardsObject.GetComponent<Button>().interactable = true;
	}

	public void SelectCrafting() {
		InventoryInventoryObject.SetActive(false);
		InventoryCraftingObject.SetActive(true);
		InventoryRewardsObject.SetActive(false);
		ButtonSelectInventoryObject.GetComponent<Button>().interactable = true;
		ButtonSelectCraftingObject.GetComponent<Button>().interactable = false;
		ButtonSelectRewardsObject.GetComponent<Button>().interactable = true;
	}

	public void SelectRewards() {
		InventoryInventoryObject.SetActive(false);
		InventoryCraftingObject.SetActive(false);
		InventoryRewardsObject.SetActive(true);
		ButtonSelectInventoryObject.GetComponent<Button>().interactable = true;
		ButtonSelectCraftingObject.GetComponent<Button>().interactable = true;
		ButtonSelectRewardsObject.GetComponent<Button>().interactable = false;
	}

	public void ClaimReward() {
		MainMenu.ShowVideoAdRaw();
		Inventory.SetAmount(Block.ORE_DIAMOND, Inventory.GetAmount(Block.ORE_DIAMOND) + 1);
		Inventory.BringToSecond(Block.ORE_DIAMOND);
	}

	public void Save() {
		MainMenu.SaveGame();
	}

	public static void Die() {
		sAliveUIObject.SetActive(false);
		sDeadUIObject.SetActive(true);
		alive = false;
	}

	public void Respawn() {
		sAliveUIObject.SetActive(true);
		sDeadUIObject.SetActive(false);
		// Offsets the spawn point by width/2 − 0.5 on x and z: with width 0.6 the player lands 0.2
		// further along each axis.
		Player.local.pos = MainMenu.spawnPos - new Vector3(Player.local.width / 2f - 0.5f, 0, Player.local.width / 2f - 0.5f);
		Player.local.vel = Vector2.zero;
		alive = true;
		if(Application.platform != RuntimePlatform.WindowsEditor) {
			appnextAndroid.showPopupInActivity("YOUR_APPNEXT_PLACEMENT_ID"); //respawn ad
		}
	}
}
