// Stand-in for Unity's renderer: meshes and materials are held, drawing only counts what was drawn in the last frame,
// and textures and sprites are blank placeholders.
namespace UnityEngine {
	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Color32[] colors32 = new Color32[0];
		public Vector2[] uv = new Vector2[0];
	}

	public class MeshFilter : Component {
		public Mesh mesh = new Mesh();
	}

	public class Material : Object {
		public bool SetPass(int pass) {
			return true;
		}
	}

	public static class Graphics {
		public static int meshesDrawn;
		public static int trianglesDrawn;

		public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) {
			meshesDrawn++;
			trianglesDrawn += mesh.triangles.Length / 3;
		}
	}

	public class Texture2D : Object {
		public Texture2D(int width, int height) {
		}

		public void ReadPixels(Rect source, int destX, int destY) {
		}

		public void Apply() {
		}
	}

	public class RenderTexture : Object {
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth) {
		}
	}

	public class Sprite : Object {
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite();
		}
	}
}
