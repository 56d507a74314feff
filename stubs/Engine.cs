// Stand-in for Unity's player loop and runtime services (Time, Screen, Application, Debug, Input, GUI).
// Engine is the host's side: the host (example/) registers the scenes, loads one and runs frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static string sceneName;
		internal static string pendingScene;
		// The objects of the scene, in creation order.
		public static List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

		// Unloads the scene and builds the one registered under that name.
		public static void Load(string name) {
			objects = new List<GameObject>();
			sceneName = name;
			pendingScene = null;
			scenes[name]();
		}

		// Takes an object and its children out of the scene: a prefab, only copied with Object.Instantiate.
		public static GameObject Prefab(GameObject go) {
			Remove(go);
			return go;
		}

		internal static void Remove(GameObject go) {
			objects.Remove(go);
			foreach (Transform child in go.transform.children) {
				Remove(child.gameObject);
			}
		}

		public static void Frame() {
			Time.time += Time.deltaTime;
			Graphics.meshesDrawn = 0;
			Graphics.trianglesDrawn = 0;
			foreach (MonoBehaviour b in Behaviours(false)) {
				if (!b.started) {
					b.started = true;
					Send(b, "Start");
				}
			}
			Send("FixedUpdate");
			Send("Update");
			foreach (MonoBehaviour b in Behaviours(true)) {
				Send(b, "OnPostRender");
			}
			if (pendingScene != null) {
				Load(pendingScene);
			}
		}

		public static void Pause() {
			Send("OnApplicationPause", true);
		}

		static void Send(string message, params object[] args) {
			foreach (MonoBehaviour b in Behaviours(false)) {
				Send(b, message, args);
			}
		}

		// The enabled behaviours of the active objects, in creation order.
		static List<MonoBehaviour> Behaviours(bool camerasOnly) {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects) {
				if (!go.activeInHierarchy || (camerasOnly && go.GetComponent<Camera>() == null)) {
					continue;
				}
				foreach (Component c in go.components) {
					if (c is MonoBehaviour && ((MonoBehaviour)c).enabled) {
						list.Add((MonoBehaviour)c);
					}
				}
			}
			return list;
		}

		// Sends a message as Unity does: an exception is logged and the loop goes on.
		public static void Send(MonoBehaviour b, string message, params object[] args) {
			if (!objects.Contains(b.gameObject)) {
				return;
			}
			string key = b.GetType().FullName + "." + message;
			MethodInfo method;
			if (!messages.TryGetValue(key, out method)) {
				method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				messages[key] = method;
			}
			if (method != null && method.GetParameters().Length == args.Length) {
				try {
					method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
				} catch (Exception e) {
					Debug.Log(e);
				}
			}
		}
	}

	public static class Time {
		public static float deltaTime = 0.02f;
		public static float fixedDeltaTime = 0.02f;
		public static float time;
	}

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
	}

	public enum RuntimePlatform {
		WindowsEditor,
		Android
	}

	public static class Application {
		public static RuntimePlatform platform = RuntimePlatform.WindowsEditor;
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "skyblock");
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public enum KeyCode {
		Space,
		W,
		A,
		S,
		D,
		UpArrow,
		DownArrow,
		LeftArrow,
		RightArrow,
		RightControl
	}

	public enum TouchPhase {
		Began,
		Moved,
		Ended
	}

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	// The host sets what is held, pressed this frame, and touched.
	public static class Input {
		public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static bool mouseButton0;
		public static Vector3 mousePosition;
		public static readonly List<Touch> touches = new List<Touch>();

		public static int touchCount { get { return touches.Count; } }

		public static Touch GetTouch(int index) {
			return touches[index];
		}

		public static bool GetKey(KeyCode key) {
			return keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key) {
			return keysDown.Contains(key);
		}

		public static bool GetMouseButton(int button) {
			return button == 0 && mouseButton0;
		}
	}

	// The renderer stand-in draws no immediate-mode GUI.
	public static class GUI {
		public static void Label(Rect position, string text) {
		}
	}
}
