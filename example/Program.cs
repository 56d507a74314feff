/*
 * Drives the game from text on standard input. An optional first argument picks the platform,
 * Start loads the menu and draws one frame, and each later line runs as a command until input ends
 * or "quit" is read. Commands set Input's static key, mouse and touch state, step Engine.Frame a
 * given number of times and then clear that state, call a behaviour's method by reflection, or
 * print what the current scene shows. Input is shared state: keysDown lasts one frame, while
 * keysHeld, mouseButton0 and touches last only as long as their command runs.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The start: plays Unity's part, turning typed commands into frames, input and button clicks.
public static class Program {
	public static void Main(string[] args) {
		if (args.Length > 0) {
			// Enum.Parse throws on a name that is not in RuntimePlatform; "Android" works. The
			// platform is set before Start, so it is already in place when the first scene is
			// built and run.
			Application.platform = Enum.Parse<RuntimePlatform>(args[0]);
		}
		Start();
		string line;
		while ((line = Console.ReadLine()) != null && Run(line)) {
		}
	}

	// Registers the scenes and shows the first frame of the menu.
	public static void Start() {
		Scenes.Register();
		Engine.Load("menu");
		Engine.Frame();
	}

	// Runs one command; false on quit.
	public static bool Run(string line) {
		// RemoveEmptyEntries makes a run of spaces act as one, and a blank line gives no words, so
		// it is skipped.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) {
			return true;
		}
		switch (w[0]) {
			case "frames":
				Frames(int.Parse(w[1]), null);
				break;
			case "hold":
				// For "hold W D 10", w[1..^1] is every word between the command and the last one,
				// so the keys are W and D and 10 is the frame count. The keys go into keysDown
				// once and into keysHeld before every frame, then leave keysHeld when the frames
				// are done.
				KeyCode[] keys = Array.ConvertAll(w[1..^1], Enum.Parse<KeyCode>);
				Input.keysDown.UnionWith(keys);
				Frames(int.Parse(w[^1]), () => Input.keysHeld.UnionWith(keys));
				Input.keysHeld.ExceptWith(keys);
				break;
			case "mouse":
				// Parsing with InvariantCulture reads "1.5" the same way under any locale.
				Input.mousePosition = new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture), 0);
				// The button stays down for all the frames and is then released, but the mouse
				// position is left where it was.
				Input.mouseButton0 = true;
				Frames(int.Parse(w[3]), null);
				Input.mouseButton0 = false;
				break;
			case "touch":
				// For "touch x1 y1 x2 y2 n", a finger slides from the first point to the second
				// over n frames.
				Touch(new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)),
					new Vector2(float.Parse(w[3], CultureInfo.InvariantCulture), float.Parse(w[4], CultureInfo.InvariantCulture)), int.Parse(w[5]));
				break;
			case "click":
				// The optional fourth word is passed as the method's argument.
				Click(w[1], w[2], w.Length > 3 ? w[3] : null);
				break;
			case "pause":
				Engine.Pause();
				break;
			case "screen":
				Screen();
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + w[0]);
				break;
		}
		return true;
	}

	// Runs frames; what is pressed is pressed on the first only.
	static void Frames(int count, Action before) {
		// The callback runs before every frame, including the first, so held keys are seen on each
		// frame.
		for (int i = 0; i < count; i++) {
			if (before != null) {
				before();
			}
			Engine.Frame();
			Input.keysDown.Clear();
		}
	}

	static void Touch(Vector2 from, Vector2 to, int count) {
		Vector2 last = from;
		for (int i = 0; i < count; i++) {
			// From (0,0) to (100,0) with count 3, the positions are 0, 50 and 100 and the phases
			// are Began, Moved and Ended. With count 1 the position is `to` and the phase is
			// Began, because i == 0 is tested first, so no Ended is sent.
			Vector2 position = count > 1 ? from + (to - from) * (i / (float)(count - 1)) : to;
			TouchPhase phase = i == 0 ? TouchPhase.Began : i == count - 1 ? TouchPhase.Ended : TouchPhase.Moved;
			// The list is replaced each frame, so there is only ever one touch, finger 0. Its
			// delta on the first frame is zero.
			Input.touches.Clear();
			Input.touches.Add(new UnityEngine.Touch { fingerId = 0, position = position, deltaPosition = position - last, phase = phase });
			last = position;
			Engine.Frame();
		}
		// Cleared after the last frame, so later commands see no touch.
		Input.touches.Clear();
	}

	// Calls a method on the behaviour of an active object, as a UI button would.
	static void Click(string objectName, string methodName, string arg) {
		GameObject go = GameObject.Find(objectName);
		// Only the MonoBehaviour that GetComponent returns is searched for the method.
		MonoBehaviour behaviour = go == null ? null : go.GetComponent<MonoBehaviour>();
		MethodInfo method = behaviour == null ? null : behaviour.GetType().GetMethod(methodName);
		if (method == null) {
			Console.WriteLine("no active object " + objectName + " with " + methodName);
			return;
		}
		ParameterInfo[] parameters = method.GetParameters();
		// Only the first parameter is filled: the word is converted to that parameter's type, so
		// "3" becomes 3 for an int.
		object[] args = parameters.Length == 0 ? new object[0] : new object[] { Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
		// Going through Engine.Send skips objects that are not in the scene and logs an exception
		// instead of throwing it.
		Engine.Send(behaviour, methodName, args);
	}

	/// <summary>
	/// Lists the active objects in creation order as parent/name, with their non-empty text, any
	/// fill below 1 and their button state, then the panels, the player and the draw counts.
	/// </summary>
	static void Screen() {
		Console.WriteLine("scene " + Engine.sceneName);
		string panels = "panels:";
		foreach (GameObject go in Engine.objects) {
			if (!go.activeInHierarchy) {
				continue;
			}
			// An object with exactly one component, such as one made by Ui with no extra types, is
			// counted as a panel.
			if (go.GetComponents<Component>().Length == 1) {
				panels += " " + go.name;
			}
			string name = (go.transform.parent == null ? "" : go.transform.parent.gameObject.name + "/") + go.name;
			Text text = go.GetComponent<Text>();
			Image image = go.GetComponent<Image>();
			Button button = go.GetComponent<Button>();
			if (text != null && text.text != "") {
				Console.WriteLine(name + ": " + text.text);
			}
			// A partial fill prints with two decimals, for example 0.25 as "fill 0.25". Full
			// images are not listed.
			if (image != null && image.fillAmount < 1) {
				Console.WriteLine(name + ": fill " + image.fillAmount.ToString("F2", CultureInfo.InvariantCulture));
			}
			if (button != null) {
				Console.WriteLine(name + ": button" + (button.interactable ? "" : " (disabled)"));
			}
		}
		Console.WriteLine(panels);
		if (Player.local != null) {
			Console.WriteLine("player " + Player.local.pos + " yaw " + Player.local.yaw.ToString("F2", CultureInfo.InvariantCulture)
				+ " pitch " + Player.local.pitch.ToString("F2", CultureInfo.InvariantCulture) + (Controls.alive ? " alive" : " dead"));
		}
		// Engine.Frame resets these counts at its start, so they are the counts of the last frame.
		Console.WriteLine("drawn " + Graphics.meshesDrawn + " meshes, " + Graphics.trianglesDrawn + " triangles");
	}
}
