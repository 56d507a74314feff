using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game keeps its state in statics and its game scene starts once a process, as in Unity:
// the tests play one session through the example's scenes, in the order of their names.
[TestCaseOrderer("ByName", "Tests")]
public partial class GameTests {
	static readonly string worldFolder;

	static GameTests() {
		// A new folder for each run keeps the saves of other runs out.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "skyblock-tests-" + Guid.NewGuid().ToString("N"));
		worldFolder = Path.Combine(Application.persistentDataPath, "worlds", "skyblock");
		Directory.CreateDirectory(worldFolder);
		// The data file gets 125 seconds before Program.Start, so the game finds it when it
		// starts.
		File.WriteAllBytes(DataFile, BitConverter.GetBytes(125f));
		Program.Start();
	}

	static string SaveFile { get { return Path.Combine(worldFolder, "world1.dat"); } }
	static string DataFile { get { return Path.Combine(worldFolder, "data.dat"); } }

	static void Run(params string[] commands) {
		foreach (string command in commands) {
			Program.Run(command);
		}
	}

	static GameObject Find(string name) {
		return GameObject.Find(name);
	}

	static string SlotText(string slot, string child) {
		return Find(slot).transform.Find(child).GetComponent<Text>().text;
	}

	static void WaitForSave() {
		// savingGame is private, so it is read by reflection.
		FieldInfo saving = typeof(MainMenu).GetField("savingGame", BindingFlags.NonPublic | BindingFlags.Static);
		// At most 500 waits of 10 ms, about 5 seconds; after that it returns without failing, and
		// the checks that follow decide.
		for (int i = 0; i < 500 && (bool)saving.GetValue(null); i++) {
			Thread.Sleep(10);
		}
	}

	// A flat stone floor up to y 39 with air above, around the spawn point; the player stands on it at
	// (515.1, 40, 548.1) with the pickaxe alone in the inventory, and the camera follows after one frame.
	static void Stage(float yaw = 0, float pitch = 0) {
		for (int x = 505; x <= 530; x++) {
			for (int z = 538; z <= 558; z++) {
				for (int y = 0; y < Chunk.chunkHeight; y++) {
					World.SetBlockRaw(x, y, z, y < 40 ? Block.STONE : Block.AIR);
				}
			}
		}
		Player.local.pos = new Vector3(515.1f, 40, 548.1f);
		Player.local.vel = Vector3.zero;
		Player.local.yaw = yaw;
		Player.local.pitch = pitch;
		// Cooldown 0 lets the first use act at once.
		Controls.breakBlockCooldown = 0;
		Inventory.order = new List<Block>();
		Inventory.quantities = new int[256];
		Inventory.SetAmount(Block.PICK_STONE, 1);
		Run("frames 1");
	}
}

public class ByName : ITestCaseOrderer {
	public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase {
		// Ordinal order puts every J test before every R test, and the zero-padded numbers keep
		// J01 to J20 in sequence.
		return testCases.OrderBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
	}
}
