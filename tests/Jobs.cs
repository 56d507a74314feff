/*
 * Plays the example game as one continuous session: each test drives the host through Run commands
 * such as frames, hold and click, then reads the static game state, the scene objects and the save
 * files. Tests run one after another in name order and share that state, so each starts where the
 * previous one left off. J04 and J05 move from the menu to the loading and game scenes, and many
 * later tests call Stage to rebuild a known patch of floor before they act.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test for each thing the game does, in the order a player meets them.
public partial class GameTests {
	[Fact]
	public void J01_MenuShowsAFloatingIslandWithATreeCircledByTheCamera() {
		Assert.Equal("menu", Engine.sceneName);
		Assert.NotEmpty(World.chunks[1, 1].mesh.triangles);
		Assert.Equal(Block.AIR, World.GetBlock(24, 0, 24));
		Assert.Equal(6, Enumerable.Range(0, Chunk.chunkHeight).Count(y => World.GetBlock(24, y, 24) == Block.OAK_LOG));
		Vector3 before = Camera.main.transform.position;
		Run("frames 5");
		Vector3 after = Camera.main.transform.position;
		// Comparing with a point at the camera's own height measures only the horizontal distance.
		// The camera must therefore stay 20 units, to three decimals, from the vertical line
		// through (8.5, 8.5) while its x changes over five frames.
		Assert.Equal(20f, Vector3.Distance(new Vector3(8.5f, after.y, 8.5f), after), 3);
		Assert.NotEqual(before.x, after.x);
		// Engine.Frame zeroes the draw counters at the start of each frame, so these are the last
		// frame's counts: two meshes, with more triangles than chunk (1, 1) has alone.
		Assert.Equal(2, Graphics.meshesDrawn);
		Assert.True(Graphics.trianglesDrawn > World.chunks[1, 1].mesh.triangles.Length / 3);
	}

	[Fact]
	public void J02_TimeDisplayCountsDownFromDataFile() {
		Assert.Equal("2:04", Find("TimeDisplay").GetComponent<Text>().text);
		// 50 frames of 0.02 s each make one second of game time, so the display must drop by
		// exactly one second.
		Run("frames 50");
		Assert.Equal("2:03", Find("TimeDisplay").GetComponent<Text>().text);
	}

	[Fact]
	public void J03_OptionsAndDeleteWorld() {
		// A placeholder save gives the delete something to remove: the cancel path must leave it
		// in place and the confirm path must remove it.
		File.WriteAllText(SaveFile, "a world");
		Run("click MainCamera Options true", "click MainCamera DeleteWorld");
		Assert.Null(Find("MainMenuButtons"));
		Assert.NotNull(Find("DeleteWorldPanel"));
		Run("click MainCamera CancelDeleteWorld");
		Assert.Null(Find("DeleteWorldPanel"));
		Assert.True(File.Exists(SaveFile));
		Run("click MainCamera DeleteWorld", "click MainCamera ConfirmDeleteWorld");
		Assert.False(File.Exists(SaveFile));
		Assert.NotNull(Find("MainMenuButtons"));
		Assert.Null(Find("OptionsPanel"));
	}

	[Fact]
	public void J04_StartGameRendersIconsAndLoads() {
		Run("click MainCamera StartGame");
		Block[] blocks = Block.fromID.Where(b => b != null && b != Block.AIR).ToArray();
		Assert.All(blocks, b => Assert.NotNull(b.iconSprite));
		Assert.Equal(blocks.Length, blocks.Select(b => b.iconSprite).Distinct().Count());
		// SceneManager.LoadScene only records the scene and Engine.Frame switches at the end of a
		// frame, so the scene name changes only after one more frame.
		Run("frames 1");
		Assert.Equal("loading", Engine.sceneName);
	}

	[Fact]
	public void J05_NewWorldIsGeneratedSavedAndMeshed() {
		Run("frames 3");
		Transform dots = Find("LoadingDots").transform;
		Assert.NotNull(dots.GetChild(1).GetComponent<Image>().sprite);
		Assert.Null(dots.GetChild(2).GetComponent<Image>().sprite);
		Run("frames 12");
		Assert.Equal("game", Engine.sceneName);
		Assert.Equal(1, Inventory.GetAmount(Block.PICK_STONE));
		Assert.Equal(Block.BEDROCK, World.GetBlock(MainMenu.spawnPos - new Vector3(0, 1, 0)));
		// WaitForSave polls the private savingGame flag every 10 ms for at most 500 tries, about
		// five seconds, before the file is checked.
		WaitForSave();
		Assert.True(File.Exists(SaveFile));
		int[] counts = new int[256];
		// Covers chunks 27 to 37 by 29 to 39, an 11 by 11 square centred on chunk (32, 34). Every
		// chunk there must be meshed, and block ids are tallied by their byte value.
		for (int i = 32 - 5; i <= 32 + 5; i++) {
			for (int j = 34 - 5; j <= 34 + 5; j++) {
				Assert.NotEmpty(World.chunks[i, j].mesh.triangles);
				foreach (byte id in World.chunks[i, j].blocks) {
					counts[id]++;
				}
			}
		}
		Block[] decoration = { Block.OAK_LOG, Block.PINE_LOG, Block.CACTUS, Block.ROSE, Block.DANDELION, Block.ORE_COPPER, Block.ORE_IRON, Block.ORE_GOLD, Block.ORE_DIAMOND };
		// Each decoration block must occur somewhere in that square; its iconName labels a
		// failure.
		Assert.All(decoration, b => Assert.True(counts[b.id] > 0, b.iconName));
	}

	[Fact]
	public void J06_SavedWorldLoadsBack() {
		// The real world is set aside and replaced by four blank generated chunks, so the round
		// trip checks only that one changed byte comes back.
		Chunk[,] world = World.chunks;
		World.chunks = new Chunk[2, 2];
		for (int i = 0; i < 4; i++) {
			World.chunks[i / 2, i % 2] = new Chunk(i / 2, i % 2) { isGenerated = true, blockData = new byte[Chunk.chunkWidth, Chunk.chunkHeight, Chunk.chunkWidth] };
		}
		World.chunks[1, 1].blockData[0, 0, 0] = 5;
		MainMenu.SaveGame();
		// Loading waits for the saving flag to clear so that it reads the finished file.
		WaitForSave();
		MainMenu.LoadGame();
		Assert.Equal(5, World.chunks[1, 1].blockData[0, 0, 0]);
		World.chunks = world;
		Player.local.pos = new Vector3(520.5f, 45, 540.5f);
		Player.local.vel = new Vector3(1, 2, 3);
		Player.local.yaw = 1.2f;
		Player.local.pitch = 0.3f;
		Inventory.SetAmount(Block.GLASS, 7);
		World.SetBlock(520, 60, 540, Block.GLASS);
		MainMenu.SaveGame();
		// These values are undone before the save has finished, yet the assertions below expect
		// the saved ones, so the save must keep the state as it was when SaveGame was called.
		Player.local.pos = Vector3.zero;
		Player.local.yaw = 0;
		Inventory.SetAmount(Block.GLASS, 0);
		World.SetBlock(520, 60, 540, Block.AIR);
		WaitForSave();
		Loading.PrepareWorld();
		// Vectors are compared through ToString, which rounds to two decimals.
		Assert.Equal("(520.50, 45.00, 540.50)", Player.local.pos.ToString());
		Assert.Equal("(1.00, 2.00, 3.00)", Player.local.vel.ToString());
		Assert.Equal(1.2f, Player.local.yaw);
		Assert.Equal(0.3f, Player.local.pitch);
		Assert.Equal(7, Inventory.GetAmount(Block.GLASS));
		Assert.Equal(Block.GLASS, World.GetBlock(520, 60, 540));
	}

	[Fact]
	public void J07_GameSceneLaysOutSlotsAndFillsCraftingList() {
		// There are 35 slots named 1 to 35: the first 5 sit in the hotbar and the other 30 in the
		// inner grid, each at its own local position.
		Assert.Equal(35, Inventory.invSlots.Length);
		for (int i = 0; i < Inventory.invSlots.Length; i++) {
			Assert.Equal((i + 1).ToString(), Inventory.invSlots[i].name);
			Assert.Equal(i < 5 ? "Hotbar" : "SlotsInner", Inventory.invSlots[i].transform.parent.gameObject.name);
		}
		Assert.Equal(30, Inventory.invSlots.Skip(5).Select(s => s.transform.localPosition.ToString()).Distinct().Count());
		Assert.True(Crafting.CraftingList.transform.childCount >= 2);
	}

	[Fact]
	public void J08_WalkingFollowsTheYawAndWallsStopIt() {
		// Stage puts the player at (515.1, 40, 548.1) with yaw 0. After 25 frames of W the player
		// is past z 549.5 while x is unchanged, so yaw 0 walks straight along +z.
		Stage();
		Run("hold W 25");
		Assert.True(Player.local.pos.z > 549.5f);
		Assert.Equal(515.1f, Player.local.pos.x, 3);
		// The wall at z 552 is two blocks high, covering y 40 and 41. After 100 more frames the
		// player must rest at 552 minus their width.
		World.SetBlockRaw(515, 40, 552, Block.STONE);
		World.SetBlockRaw(515, 41, 552, Block.STONE);
		Run("hold W 100");
		Assert.Equal(552f - Player.local.width, Player.local.pos.z, 3);
		// Pressing the down button backs the player off the wall; 30 frames after release the
		// velocity along z has fallen to zero at one decimal.
		Run("click Canvas ButtonDown down", "frames 20");
		Assert.True(Player.local.pos.z < 550.5f);
		Run("click Canvas ButtonUp down", "frames 30");
		Assert.Equal(0f, Player.local.vel.z, 1);
	}

	[Fact]
	public void J09_JetpackRisesHigherThanAJump() {
		// Holds Space for one frame at a time over 60 frames, 1.2 s of game time, and keeps the
		// highest y reached.
		Func<float> highestJump = () => {
			float highest = 0;
			for (int i = 0; i < 60; i++) {
				Run("hold Space 1");
				highest = Math.Max(highest, Player.local.pos.y);
			}
			return highest;
		};
		Stage();
		float jump = highestJump();
		Stage();
		Inventory.SetAmount(Block.JETPACK, 1);
		float jetpack = highestJump();
		// From the floor at y 40 a plain jump peaks between 41.5 and 43; with one jetpack in the
		// inventory the peak must be more than 2 higher.
		Assert.InRange(jump, 41.5f, 43f);
		Assert.True(jetpack > jump + 2, jetpack + " after " + jump);
	}

	// Looking along +z, pitched so that the ray from the camera hits (515, 41, 550), or the top of (515, 40, 550).
	const float AIM_PITCH = 0.245f;

	[Fact]
	public void J10_MiningBreaksTheAimedBlockIntoTheInventory() {
		Stage(0, AIM_PITCH);
		World.SetBlock(515, 41, 550, Block.DIRT);
		Run("hold RightControl 1");
		Assert.Equal(Block.AIR, World.GetBlock(515, 41, 550));
		// The floor's top block is at y 39, so once the dirt is gone that column's height map must
		// read 40, one above it.
		Assert.Equal(40, World.chunks[32, 34].heightMap[515 % Chunk.chunkWidth, 550 % Chunk.chunkWidth]);
		Assert.Equal(1, Inventory.GetAmount(Block.DIRT));
		// The pickaxe from Stage keeps index 0, so the broken dirt goes in as the second item.
		Assert.Equal(Block.DIRT, Inventory.order[1]);
		Run("frames 1");
		// One frame later the break cooldown must still be between half and full.
		Assert.InRange(Find("CoolDown").GetComponent<Image>().fillAmount, 0.5f, 1f);
	}

	[Fact]
	public void J11_PlacingPutsTheBlockOnTheAimedFaceButNotInsideThePlayer() {
		// Pitch 1.5 looks steeply down at the cell the player stands in, so no dirt may appear at
		// (515, 40, 548).
		Stage(0, 1.5f);
		Inventory.SetAmount(Block.DIRT, 1);
		Inventory.BringToFront(Block.DIRT);
		Run("hold RightControl 1");
		Assert.Equal(Block.AIR, World.GetBlock(515, 40, 548));
		World.SetBlockRaw(515, 40, 550, Block.STONE);
		Player.local.pitch = AIM_PITCH;
		// One frame runs first so the camera takes the new pitch. The ray then meets the top of
		// the stone at (515, 40, 550), and the dirt goes above it at y 41.
		Run("frames 1", "hold RightControl 1");
		Assert.Equal(Block.DIRT, World.GetBlock(515, 41, 550));
		Assert.Equal(0, Inventory.GetAmount(Block.DIRT));
		// Using up the last dirt must also drop it from the slot order.
		Assert.DoesNotContain(Block.DIRT, Inventory.order);
	}

	[Fact]
	public void J12_UseItem2SwapsRoseAndDandelion() {
		Stage(0, AIM_PITCH);
		World.SetBlockRaw(515, 40, 550, Block.ROSE);
		// UseItem2 is called directly at the screen centre; a second call must turn the dandelion
		// back into a rose.
		Controls.UseItem2(new Vector2(0.5f, 0.5f));
		Assert.Equal(Block.DANDELION, World.GetBlock(515, 40, 550));
		Controls.UseItem2(new Vector2(0.5f, 0.5f));
		Assert.Equal(Block.ROSE, World.GetBlock(515, 40, 550));
	}

	[Fact]
	public void J13_SlotsShowItemsAndChoosingOneBringsItToTheFront() {
		Stage();
		Inventory.SetAmount(Block.DIRT, 3);
		// BringToSecond puts the dirt in slot 2, behind the pickaxe; slot 3 stays empty and its
		// icon is cleared to transparent.
		Inventory.BringToSecond(Block.DIRT);
		Assert.Equal("Dirt", SlotText("2", "Name"));
		Assert.Equal("3", SlotText("2", "Amount"));
		Assert.Equal("", SlotText("1", "Amount"));
		Image icon = Find("2").transform.Find("Image").GetComponent<Image>();
		Assert.Same(Block.DIRT.iconSprite, icon.sprite);
		Assert.Equal(Color.clear, Find("3").transform.Find("Image").GetComponent<Image>().color);
		Run("click 2 SlotSelected");
		Assert.Equal(Block.DIRT, Inventory.order[0]);
		Assert.Equal("Dirt", SlotText("1", "Name"));
	}

	[Fact]
	public void J14_FullInventoryOpensClosesAndSwitchesTabs() {
		// Only one tab object may exist at a time, and the button of the open tab must be
		// non-interactable.
		Run("click Canvas ToggleFullInventory");
		Assert.True(Controls.fullInvOpen);
		Assert.NotNull(Find("InventoryTab"));
		Run("click Canvas SelectCrafting");
		Assert.NotNull(Find("CraftingTab"));
		Assert.Null(Find("InventoryTab"));
		Assert.False(Find("ButtonCrafting").GetComponent<Button>().interactable);
		Run("click Canvas SelectRewards");
		Assert.NotNull(Find("RewardsTab"));
		Assert.Null(Find("CraftingTab"));
		Run("click Canvas ToggleFullInventory");
		Assert.False(Controls.fullInvOpen);
		Assert.Null(Find("FullInventory"));
	}

	[Fact]
	public void J15_CraftingTakesIngredientsAndShowsSpacedAds() {
		Stage();
		Inventory.SetAmount(Block.SAND, 2);
		Run("click Canvas OpenFullInventory", "click Canvas SelectCrafting");
		// Exactly 2 sand allow one craft, after which the Glass entry must be gone from the list.
		Assert.Equal("1 Glass = 2 Sand", Find("Glass").GetComponent<Text>().text);
		Run("click Glass Craft");
		Assert.Equal(0, Inventory.GetAmount(Block.SAND));
		Assert.Equal(1, Inventory.GetAmount(Block.GLASS));
		Assert.Null(Find("Glass"));
		// Crafting index 0 again without ingredients must leave the glass count at 1.
		Crafting.Craft(0);
		Assert.Equal(1, Inventory.GetAmount(Block.GLASS));
		for (int i = 0; i < 2; i++) {
			Inventory.SetAmount(Block.ORE_COPPER, 4);
			Inventory.SetAmount(Block.ORE_IRON, 2);
			Inventory.SetAmount(Block.ORE_DIAMOND, 1);
			// On the first pass the ad timer is already at the spacing, so crafting must show an
			// ad and zero the timer. On the second pass the timer is at 10 and must stay there, so
			// no ad is shown.
			Test.timeSinceLastAd = i == 0 ? Test.timeBetweenAds : 10;
			Run("click Jetpack Craft");
			Assert.Equal(i == 0 ? 0 : 10, Test.timeSinceLastAd);
		}
		Assert.Equal(2, Inventory.GetAmount(Block.JETPACK));
		// Closes the inventory so that later tests start with it shut.
		Run("click Canvas CloseFullInventory");
	}

	[Fact]
	public void J16_ClaimRewardGivesADiamondOre() {
		Stage();
		Run("click Canvas ClaimReward");
		Assert.Equal(1, Inventory.GetAmount(Block.ORE_DIAMOND));
		Assert.Equal(Block.ORE_DIAMOND, Inventory.order[1]);
	}

	[Fact]
	public void J17_SaveButtonAutosaveAndPauseWriteTheSave() {
		// Saves in three ways: with the Save button, with the autosave timer set to its interval
		// followed by one frame, and through Engine.Pause, which sends OnApplicationPause(true).
		foreach (Action save in new Action[] {
			() => Run("click Canvas Save"),
			() => { Test.timeSinceLastAutosave = Test.timeBetweenAutosaves; Run("frames 1"); },
			() => Run("pause") }) {
			// Waiting before the delete keeps a save that is still in progress from writing the
			// file again after it is removed.
			WaitForSave();
			File.Delete(SaveFile);
			save();
			WaitForSave();
			Assert.True(File.Exists(SaveFile));
		}
		// The data file starts with timeBeforeAdRemoval as a 4-byte float, the same layout as the
		// 125 that the session first wrote.
		Assert.Equal(MainMenu.timeBeforeAdRemoval, BitConverter.ToSingle(File.ReadAllBytes(DataFile), 0));
	}

	[Fact]
	public void J18_MovingTwoChunksAwayStreamsInNewChunks() {
		Assert.Null(World.chunks[39, 34]);
		// Moves the player two chunk widths along +x from spawn, at y 60; 300 frames give six
		// seconds of game time for the chunks to load.
		Player.local.pos = new Vector3(MainMenu.spawnX + 2 * Chunk.chunkWidth, 60, MainMenu.spawnZ);
		Run("frames 300");
		// Column 39 only needs to be generated, while column 38 must also be finally generated and
		// meshed.
		Assert.True(World.chunks[39, 34].isGenerated);
		Assert.True(World.chunks[38, 34].isFinalGenerated);
		Assert.NotEmpty(World.chunks[38, 34].mesh.triangles);
	}

	[Fact]
	public void J19_FallingOutOfTheWorldKillsAndRespawnReturnsToSpawn() {
		// y -10 is below the world, so one frame is enough to kill the player and swap AliveUI for
		// DeadUI.
		Player.local.pos = new Vector3(520, -10, 540);
		Run("frames 1");
		Assert.False(Controls.alive);
		Assert.NotNull(Find("DeadUI"));
		Assert.Null(Find("AliveUI"));
		Run("click Canvas Respawn");
		Assert.True(Controls.alive);
		Assert.NotNull(Find("AliveUI"));
		// Respawn must put the player 0.1 in from the spawn point on both x and z.
		Assert.Equal((MainMenu.spawnPos + new Vector3(0.1f, 0, 0.1f)).ToString(), Player.local.pos.ToString());
	}

	[Fact]
	public void J20_NoAdOnceTheTimeBeforeAdRemovalHasRunOut() {
		// A positive timeBeforeAdRemoval lets ShowAd run and zero the ad timer; a negative one
		// skips the ad and leaves the timer at 5.
		MainMenu.timeBeforeAdRemoval = 1;
		Test.timeSinceLastAd = 5;
		MainMenu.ShowAd();
		Assert.Equal(0, Test.timeSinceLastAd);
		MainMenu.timeBeforeAdRemoval = -1;
		Test.timeSinceLastAd = 5;
		MainMenu.ShowAd();
		Assert.Equal(5, Test.timeSinceLastAd);
	}
}
