// Stand-in for the Unity engine's UI, event system and scene manager (Unity is not served and
// can't run here). Only the members that the game and the host call; AddScene takes the place of
// the editor's build settings.
namespace UnityEngine.UI {
	public class Text : Component {
		public string text;

		public RectTransform rectTransform {
			get { return (RectTransform)this.transform; }
		}
	}

	public class Slider : Component {
		public float value;
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour {
		public static EventSystem current { get; private set; }

		public GameObject currentSelectedGameObject { get; private set; }

		private void Awake () {
			current = this;
		}

		public void SetSelectedGameObject (GameObject selected) {
			this.currentSelectedGameObject = selected;
		}
	}
}

namespace UnityEngine.SceneManagement {
	using System.Collections.Generic;

	public struct Scene {
		public string name;
		public int buildIndex;
	}

	public static class SceneManager {
		private static readonly List<string> names = new List<string> ();
		private static readonly List<System.Action> builders = new List<System.Action> ();
		private static int activeIndex = -1;
		private static int loadingIndex = -1;

		/// <summary>
		/// Registers a scene's builder under its name, once; the build index is the order.
		/// </summary>
		public static void AddScene (string sceneName, System.Action build) {
			if (!names.Contains (sceneName)) {
				names.Add (sceneName);
				builders.Add (build);
			}
		}

		public static void LoadScene (string sceneName) {
			loadingIndex = names.IndexOf (sceneName);
		}

		public static void LoadScene (int sceneBuildIndex) {
			loadingIndex = sceneBuildIndex;
		}

		public static Scene GetActiveScene () {
			return new Scene { name = activeIndex < 0 ? null : names[activeIndex], buildIndex = activeIndex };
		}

		/// <summary>
		/// A load takes effect at the end of the frame: every object is destroyed and the scene is
		/// built anew, with its own (blank) skybox.
		/// </summary>
		internal static void EndFrame () {
			if (loadingIndex < 0) {
				return;
			}
			Engine.Quit ();
			RenderSettings.skybox = null;
			activeIndex = loadingIndex;
			loadingIndex = -1;
			builders[activeIndex] ();
		}
	}
}
