// Stand-in for the Unity engine's assets, components and services (Unity is not served and can't
// run here): no physics, no renderer and no audio. Only the members that the game and the host
// call; what the host sets (the mouse, the data folder) is settable here.
namespace UnityEngine {
	using System;
	using System.Collections.Generic;

	[AttributeUsage (AttributeTargets.Field)]
	public class SerializeField : Attribute {
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class HeaderAttribute : Attribute {
		public HeaderAttribute (string header) {
		}
	}

	public class Material : Object {
	}

	public class AudioClip : Object {
	}

	public class TextAsset : Object {
		public TextAsset (string text) {
			this.text = text;
		}

		public string text { get; private set; }
	}

	public class Mesh : Object {
		private readonly List<Vector3> vertices = new List<Vector3> ();
		private readonly List<Vector3> normals = new List<Vector3> ();
		private readonly List<int> triangles = new List<int> ();

		public void GetVertices (List<Vector3> list) { Fill (list, this.vertices); }
		public void GetNormals (List<Vector3> list) { Fill (list, this.normals); }
		public void GetTriangles (List<int> list, int submesh) { Fill (list, this.triangles); }
		public void SetVertices (List<Vector3> list) { Fill (this.vertices, list); }
		public void SetTriangles (List<int> list, int submesh) { Fill (this.triangles, list); }

		public void Clear () {
			this.vertices.Clear ();
			this.normals.Clear ();
			this.triangles.Clear ();
		}

		/// <summary>
		/// Each vertex's normal is the normalised sum of the normals of the triangles that use it.
		/// </summary>
		public void RecalculateNormals () {
			Vector3[] sums = new Vector3[this.vertices.Count];
			for (int i = 0; i + 2 < this.triangles.Count; i += 3) {
				Vector3 a = this.vertices[this.triangles[i]];
				Vector3 normal = Vector3.Cross (this.vertices[this.triangles[i + 1]] - a, this.vertices[this.triangles[i + 2]] - a);
				for (int j = i; j < i + 3; j++) {
					sums[this.triangles[j]] = sums[this.triangles[j]] + normal;
				}
			}
			this.normals.Clear ();
			foreach (Vector3 sum in sums) {
				this.normals.Add (sum.normalized);
			}
		}

		private static void Fill<T> (List<T> to, List<T> from) {
			to.Clear ();
			to.AddRange (from);
		}
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class MeshRenderer : Component {
		public Material material;
	}

	public class Collider : Component {
		public bool isTrigger;
	}

	public class BoxCollider : Collider {
		public Vector3 size;
	}

	public class SphereCollider : Collider {
	}

	public class MeshCollider : Collider {
		public bool convex;
	}

	public class Rigidbody : Component {
		public bool isKinematic;
		public Vector3 velocity;
	}

	public class CanvasGroup : Component {
		public float alpha = 1;
	}

	public class AudioSource : Component {
		/// <summary>
		/// Prints the clip's name in place of playing it.
		/// </summary>
		public void PlayOneShot (AudioClip clip) {
			Console.WriteLine ("[sound] " + clip.name);
		}
	}

	public class Camera : Behaviour {
		public Camera () {
			main = this;
		}

		public static Camera main { get; private set; }

		/// <summary>
		/// A plain projection along z: 20 world units fill the screen's height.
		/// </summary>
		public Vector3 WorldToScreenPoint (Vector3 position) {
			Vector3 p = position - this.transform.position;
			float pixelsPerUnit = Screen.height / 20f;
			return new Vector3 (Screen.width / 2f + p.x * pixelsPerUnit, Screen.height / 2f + p.y * pixelsPerUnit, p.z);
		}
	}

	public static class RectTransformUtility {
		/// <summary>
		/// On an overlay canvas (no camera) a RectTransform's position is in screen pixels.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			localPoint = screenPoint - (Vector2)rect.position;
			return true;
		}
	}

	public static class Screen {
		public static int width = 1080;
		public static int height = 1920;
	}

	public static class Input {
		public static Vector3 mousePosition;
		/// <summary>
		/// Whether the host holds mouse button 0 down.
		/// </summary>
		public static bool mouseHeld;
		internal static bool wasHeld;

		public static bool GetMouseButton (int button) {
			return button == 0 && mouseHeld;
		}

		public static bool GetMouseButtonDown (int button) {
			return GetMouseButton (button) && !wasHeld;
		}
	}

	public static class RenderSettings {
		public static Material skybox;
	}

	public static class Application {
		public static string persistentDataPath;
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine (message);
		}
	}
}
