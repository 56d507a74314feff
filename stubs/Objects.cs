// Stand-in for Unity's scene objects: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform and Camera.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		public string name { get; set; }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Instantiate((Object)original, position, rotation);
		}

		/// <summary>
		/// Only a GameObject is accepted and the rotation is ignored, unlike Unity, which also
		/// clones from a component and applies the rotation.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = Copy((GameObject)original, null);
			copy.transform.position = position;
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent) {
			GameObject copy = new GameObject(original.name);
			copy.components.Clear();
			foreach (Component c in original.components) {
				Component cc = c.CloneTo(copy);
				if (cc is Transform) {
					copy.transform = (Transform)cc;
					copy.transform.children = new List<Transform>();
					copy.transform.SetParent(parent);
				}
			}
			copy.activeSelf = original.activeSelf;
			foreach (Transform child in original.transform.children) {
				Copy(child.gameObject, copy.transform);
			}
			return copy;
		}

		/// <summary>
		/// Removal happens at once and a component cannot be passed, unlike Unity, which defers
		/// destruction to the frame's end and can destroy one component.
		/// </summary>
		public static void Destroy(Object obj) {
			GameObject go = (GameObject)obj;
			go.transform.SetParent(null);
			Engine.Remove(go);
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; internal set; }
		public bool activeSelf { get; internal set; } = true;

		public GameObject(string name, params Type[] componentTypes) {
			this.name = name;
			AddComponent(typeof(Transform));
			foreach (Type t in componentTypes) {
				AddComponent(t);
			}
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			activeSelf = value;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component c in components) {
				if (c is T) {
					return (T)c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component {
			return components.FindAll(c => c is T).ConvertAll(c => (T)c).ToArray();
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			if (c is Transform) {
				// A RectTransform takes the place of the plain Transform, as in Unity.
				if (transform != null) {
					components.Remove(transform);
				}
				transform = (Transform)c;
			}
			components.Add(c);
			return c;
		}

		public static GameObject Find(string name) {
			foreach (GameObject go in Engine.objects) {
				if (go.name == name && go.activeInHierarchy) {
					return go;
				}
			}
			return null;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		internal Component CloneTo(GameObject owner) {
			Component c = (Component)MemberwiseClone();
			c.gameObject = owner;
			owner.components.Add(c);
			return c;
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
	}

	public class Transform : Component {
		internal List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 eulerAngles;

		/// <summary>
		/// Only parent positions are summed; parent rotation and scale are ignored, unlike Unity.
		/// </summary>
		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) {
			return children[index];
		}

		/// <summary>
		/// localPosition is kept, so the world position shifts with the new parent, unlike Unity's
		/// SetParent, which keeps world position by default.
		/// </summary>
		public void SetParent(Transform newParent) {
			if (parent != null) {
				parent.children.Remove(this);
			}
			parent = newParent;
			if (parent != null) {
				parent.children.Add(this);
			}
		}

		public Transform Find(string childName) {
			foreach (Transform child in children) {
				if (child.gameObject.name == childName) {
					return child;
				}
			}
			return null;
		}

		// Unity's rotation order: roll about z, then pitch about x, then yaw about y.
		public Vector3 TransformDirection(Vector3 v) {
			float p = eulerAngles.x * Mathf.PI / 180f;
			float yaw = eulerAngles.y * Mathf.PI / 180f;
			float r = eulerAngles.z * Mathf.PI / 180f;
			Vector3 a = new Vector3(v.x * Mathf.Cos(r) - v.y * Mathf.Sin(r), v.x * Mathf.Sin(r) + v.y * Mathf.Cos(r), v.z);
			Vector3 b = new Vector3(a.x, a.y * Mathf.Cos(p) - a.z * Mathf.Sin(p), a.y * Mathf.Sin(p) + a.z * Mathf.Cos(p));
			return new Vector3(b.x * Mathf.Cos(yaw) + b.z * Mathf.Sin(yaw), b.y, -b.x * Mathf.Sin(yaw) + b.z * Mathf.Cos(yaw));
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;

		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
		public Vector2 offsetMin { get { return (Vector2)localPosition - sizeDelta / 2; } }
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public RenderTexture targetTexture;

		/// <summary>
		/// Takes the first enabled camera on an active object, unlike Unity, which looks for a
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				foreach (GameObject go in Engine.objects) {
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled && go.activeInHierarchy) {
						return c;
					}
				}
				return null;
			}
		}

		public float aspect { get { return Screen.width / (float)Screen.height; } }

		public Vector3 ScreenToViewportPoint(Vector3 p) {
			return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		}

		public Ray ViewportPointToRay(Vector3 p) {
			float h = (float)Math.Tan(fieldOfView * Math.PI / 360);
			Vector3 local = new Vector3((2 * p.x - 1) * h * aspect, (2 * p.y - 1) * h, 1);
			return new Ray(transform.position, transform.TransformDirection(local));
		}

		// The renderer stand-in draws nothing.
		public void Render() {
		}
	}
}
