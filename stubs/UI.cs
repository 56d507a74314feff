// Stand-in for Unity's UI components and scene loading: the UI only holds its state, which the host prints.
namespace UnityEngine.UI {
	public class Image : Behaviour {
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1;
	}

	public class Text : Behaviour {
		public string text = "";
	}

	public class Button : Behaviour {
		public bool interactable = true;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// The scene is switched at the end of the current frame.
		public static void LoadScene(string name) {
			Engine.pendingScene = name;
		}
	}
}
