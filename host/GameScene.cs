/*
 * Builds the Game scene in code and registers it, with an empty Menu scene, under SceneManager.
 * Build runs in dependency order: prefabs go under an inactive root, then the managers and UI,
 * then GameManager, whose private serialized fields are set by reflection before its Awake. UI and
 * Button record objects and click handlers in Named and Clicks, which the host reads to press
 * buttons and print state.
 */
namespace ZaldaTix.RollyBalls.Host {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;

	/// <summary>
	/// Builds the Game scene that the Unity editor would hold, with blank placeholders for the art
	/// and the sounds, and sets the serialized fields as the inspector would.
	/// </summary>
	public static class GameScene {

		/// <summary>
		/// The scene's GameManager, UI objects by name, and what each button's click calls.
		/// </summary>
		public static GameManager Game;
		/// <summary>
		/// Keyed by object name; a later UI object with the same name replaces the earlier entry.
		/// </summary>
		public static readonly Dictionary<string, GameObject> Named = new Dictionary<string, GameObject> ();
		public static readonly Dictionary<string, Action> Clicks = new Dictionary<string, Action> ();

		public static void Register () {
			SceneManager.AddScene ("Game", Build);
			// The menu isn't part of this project: an empty placeholder
			SceneManager.AddScene ("Menu", () => { });
		}

		public static void Build () {
			// Emptied on each build so no entry points at objects from an earlier build of the
			// scene.
			Named.Clear ();
			Clicks.Clear ();

			// Prefabs are assets: held under an inactive object, out of the frame loop
			Transform assets = new GameObject ("assets").transform;
			assets.gameObject.SetActive (false);
			GameObject ball = Prefab (assets, new GameObject ("ball", typeof (Sphere), typeof (Rigidbody), typeof (SphereCollider), typeof (MeshRenderer)));
			ball.transform.localScale = new Vector3 (0.2f, 0.2f, 0.2f);
			GameObject cylinder = Prefab (assets, new GameObject ("cylinder", typeof (MeshRenderer)));
			GameObject scoreText = Prefab (assets, new GameObject ("ball-score-text", typeof (RectTransform), typeof (Text), typeof (CanvasGroup)));
			// The notch's active and completed children are made through UI, so they also land in
			// Named.
			LevelNotch notch = Prefab (assets, new GameObject ("level-notch", typeof (RectTransform), typeof (LevelNotch))).GetComponent<LevelNotch> ();
			notch.active = UI ("active", notch.transform);
			notch.completed = UI ("completed", notch.transform);

			// The managers come first, so that the GameManager's Awake finds them
			new GameObject ("SaveManager", typeof (SaveManager));
			GameObject sounds = new GameObject ("SoundManager", typeof (AudioSource));
			// SoundManager.Play matches a clip's name against the id, so these names are the ids
			// the game plays.
			Add<SoundManager> (sounds, "soundClips", new List<AudioClip> {
				new AudioClip { name = "ball-out" }, new AudioClip { name = "level-complete" }, new AudioClip { name = "btn-click" } });
			new GameObject ("EventSystem", typeof (EventSystem));
			new GameObject ("Main Camera", typeof (Camera)).transform.position = new Vector3 (0, 0, -10);

			GameObject winPanel = UI ("WinPanel", null);
			// The id must equal the one that PopupManager.Show is called with, or the popup never
			// shows.
			LevelCompletePopup popup = Add<LevelCompletePopup> (winPanel, "id", "level_complete",
				"levelText", Text ("PopupLevelText", winPanel.transform), "scoreText", Text ("PopupScoreText", winPanel.transform),
				"ballsAddedText", Text ("PopupBallsText", winPanel.transform));
			Button ("Next", winPanel.transform, popup.NextButtonOnClick);
			// Add left the panel active, so it is hidden here until the popup's Show activates it.
			winPanel.SetActive (false);
			Add<PopupManager> (new GameObject ("PopupManager"), "popups", new List<Popup> { popup });

			GameObject pausePanel = UI ("PausePanel", null);
			pausePanel.SetActive (false);
			GameObject failPanel = UI ("FailPanel", null);
			failPanel.SetActive (false);

			// Added after the managers and panels exist, and with every field set before
			// activation, so its Awake sees them all.
			Game = Add<GameManager> (new GameObject ("GameManager"),
				"levelInfos", LevelInfos (Path.Combine (AppContext.BaseDirectory, "Levels")),
				"skyboxes", new Material[] { new Material { name = "skybox-0" }, new Material { name = "skybox-1" } },
				"ballPrefab", ball.GetComponent<Sphere> (),
				"cylinderPrefab", cylinder,
				"wallMaterial", new Material { name = "wall" },
				"ballMaterials", new List<Material> {
					new Material { name = "ball-0" }, new Material { name = "ball-1" }, new Material { name = "ball-2" },
					new Material { name = "ball-3" }, new Material { name = "ball-4" } },
				"levelNumberText", Text ("LevelText", null),
				"scoreText", Text ("ScoreText", null),
				"ballsLeftText", Text ("BallsLeftText", null),
				"ballScoreTextPrefab", scoreText.GetComponent<Text> (),
				"ballScoreTextContainer", UI ("BallScoreTexts", null).transform,
				"levelNotchPrefab", notch,
				"levelNotchContainer", UI ("LevelNotches", null).transform,
				"timeSlider", UI ("TimeSlider", null).AddComponent<Slider> (),
				"time_Txt", Text ("TimeText", null),
				"PausePanel", pausePanel,
				"FailPanel", failPanel,
				"WinPanel", winPanel);

			// Registered after Game is assigned, because each handler is bound to that instance's
			// method.
			Button ("Pause", null, Game.PauseButtonOnClick);
			Button ("Home", null, Game.HomeButtonOnClick);
			Button ("Continue", pausePanel.transform, Game.ContinueButtonOnClick);
			Button ("PauseRetry", pausePanel.transform, Game.RetryButtonOnClick);
			Button ("RetryButton", failPanel.transform, Game.RetryButtonOnClick);
		}

		/// <summary>
		/// Level N takes the files N-*.txt, in name order.
		/// </summary>
		private static IList LevelInfos (string folder) {
			// LevelInfo is a non-public nested type, so the list is made as List<LevelInfo> by
			// reflection to match the field's type.
			Type infoType = typeof (GameManager).GetNestedType ("LevelInfo", BindingFlags.NonPublic);
			IList levelInfos = (IList)Activator.CreateInstance (typeof (List<>).MakeGenericType (infoType));
			// Stops at the first number with no file: with files for levels 1, 2 and 4, only
			// levels 1 and 2 load.
			for (int n = 1; Directory.GetFiles (folder, n + "-*.txt").Length > 0; n++) {
				string[] files = Directory.GetFiles (folder, n + "-*.txt");
				// Ordinal order puts "1-10" before "1-2", since the character '1' sorts below '2'.
				Array.Sort (files, StringComparer.Ordinal);
				List<TextAsset> levelFiles = new List<TextAsset> ();
				foreach (string file in files) {
					levelFiles.Add (new TextAsset (File.ReadAllText (file)) { name = Path.GetFileNameWithoutExtension (file) });
				}
				// The true argument allows a non-public parameterless constructor.
				object levelInfo = Activator.CreateInstance (infoType, true);
				infoType.GetField ("levelFiles").SetValue (levelInfo, levelFiles);
				levelInfos.Add (levelInfo);
			}
			return levelInfos;
		}

		/// <summary>
		/// Adds a component to obj while it is inactive, sets its serialized fields (name, value,
		/// ...) as the inspector would, then activates obj, so that Awake sees them.
		/// </summary>
		private static T Add<T> (GameObject obj, params object[] fields) where T : Component {
			// Deactivating first defers Awake until after the fields are set.
			obj.SetActive (false);
			T component = obj.AddComponent<T> ();
			// Fields come as name/value pairs; an odd count indexes past the end of the array.
			for (int i = 0; i < fields.Length; i += 2) {
				// An unknown field name makes GetField return null, so SetValue throws.
				typeof (T).GetField ((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue (component, fields[i + 1]);
			}
			// The object ends up active even if it was inactive before the call.
			obj.SetActive (true);
			return component;
		}

		private static GameObject Prefab (Transform assets, GameObject prefab) {
			prefab.transform.SetParent (assets, false);
			return prefab;
		}

		private static GameObject UI (string name, Transform parent) {
			GameObject obj = new GameObject (name, typeof (RectTransform));
			obj.transform.SetParent (parent, false);
			Named[name] = obj;
			return obj;
		}

		private static Text Text (string name, Transform parent) {
			return UI (name, parent).AddComponent<Text> ();
		}

		/// <summary>
		/// No Button component is added; a click is made by calling the handler stored in Clicks.
		/// </summary>
		private static void Button (string name, Transform parent, Action onClick) {
			UI (name, parent);
			Clicks[name] = onClick;
		}
	}
}
