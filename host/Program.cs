namespace ZaldaTix.RollyBalls.Host {
	using System;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;

	/// <summary>
	/// The start, doing the engine's part: it builds the Game scene, steps frames of 1/60 s, reports
	/// triggers and clicks from the commands typed on standard input, and prints the game's state
	/// after each command.
	/// </summary>
	public static class Program {

		public const float Frame = 1 / 60f;

		public static void Main (string[] args) {
			int data = Array.IndexOf (args, "--data");
			Start (data >= 0 ? args[data + 1] : Directory.GetCurrentDirectory ());
			Console.WriteLine (Status ());
			string line;
			while ((line = Console.ReadLine ()) != null && line.Trim () != "quit") {
				try {
					Run (line);
				} catch (Exception e) {
					Console.WriteLine ("! " + e.Message);
				}
				Console.WriteLine (Status ());
			}
			// Destroying the scene saves
			Engine.Quit ();
		}

		/// <summary>
		/// Loads the Game scene, saving into dataFolder, and runs its first frame.
		/// </summary>
		public static void Start (string dataFolder) {
			// As Unity's, the folder exists
			Application.persistentDataPath = Directory.CreateDirectory (dataFolder).FullName;
			GameScene.Register ();
			SceneManager.LoadScene ("Game");
			Engine.Step (Frame);
			Engine.Step (Frame);
		}

		public static void Run (string line) {
			string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				return;
			}
			switch (words[0]) {
				case "wait":
					Wait (float.Parse (words[1], CultureInfo.InvariantCulture));
					break;
				case "drag":
					Drag (new Vector2 (int.Parse (words[1]), int.Parse (words[2])), new Vector2 (int.Parse (words[3]), int.Parse (words[4])));
					break;
				case "out":
					Out (words.Length > 1 ? int.Parse (words[1]) : 1);
					break;
				case "click":
					Click (words[1]);
					break;
				default:
					throw new ArgumentException ("commands: wait S, drag X1 Y1 X2 Y2, out [N], click NAME, quit");
			}
		}

		public static void Wait (float seconds) {
			for (int i = 0; i < Math.Round (seconds / Frame); i++) {
				Engine.Step (Frame);
			}
		}

		/// <summary>
		/// Presses the mouse at from, moves it to to over ten frames, and releases it.
		/// </summary>
		public static void Drag (Vector2 from, Vector2 to) {
			Input.mouseHeld = true;
			for (int i = 0; i <= 10; i++) {
				Input.mousePosition = from + (to - from) * (i / 10f);
				Engine.Step (Frame);
			}
			Input.mouseHeld = false;
			Engine.Step (Frame);
		}

		/// <summary>
		/// The physics reports that n balls of the active object, still in it, entered one of its
		/// outside triggers.
		/// </summary>
		public static void Out (int n) {
			GameObject level = Game ().ActiveMainLevelObject;
			GameObject trigger = level.transform.parent.gameObject.GetComponentsInChildren<OutsideCollider> ()[0].gameObject;
			foreach (Sphere ball in level.GetComponentsInChildren<Sphere> ()) {
				if (ball.IsInPlay && n-- > 0) {
					trigger.SendMessage ("OnTriggerEnter", ball.GetComponent<Collider> ());
				}
			}
			Engine.Step (Frame);
		}

		/// <summary>
		/// Selects the button in the EventSystem and calls its handler, as a click would.
		/// </summary>
		public static void Click (string name) {
			Game ();
			GameObject button;
			if (!GameScene.Clicks.ContainsKey (name) || !(button = GameScene.Named[name]).activeInHierarchy) {
				throw new ArgumentException ("no button " + name + " on screen");
			}
			EventSystem.current.SetSelectedGameObject (button);
			GameScene.Clicks[name] ();
			// A scene load takes effect at the end of the first frame; the second runs its Start
			Engine.Step (Frame);
			Engine.Step (Frame);
		}

		public static string Status () {
			if (SceneManager.GetActiveScene ().name != "Game") {
				return "[" + SceneManager.GetActiveScene ().name + "]";
			}
			StringBuilder status = new StringBuilder ("[Game] ");
			status.Append (Text ("LevelText") + " | " + Text ("ScoreText") + " | " + Text ("BallsLeftText"));
			status.Append (" | " + Text ("TimeText") + " slider " + GameScene.Named["TimeSlider"].GetComponent<Slider> ().value.ToString ("0.00", CultureInfo.InvariantCulture));
			status.Append (" | object " + typeof (GameManager).GetField ("activeLevelObjIndex", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (Game ()));
			status.Append (" | notches ");
			foreach (LevelNotch notch in GameScene.Named["LevelNotches"].GetComponentsInChildren<LevelNotch> ()) {
				status.Append (notch.active.activeSelf ? "●" : notch.completed.activeSelf ? "✓" : "○");
			}
			status.Append (" | z " + Game ().ActiveMainLevelObject.transform.localEulerAngles.z.ToString ("0.0", CultureInfo.InvariantCulture));
			if (GameScene.Named["PausePanel"].activeSelf) {
				status.Append (" | pause panel");
			}
			if (GameScene.Named["FailPanel"].activeSelf) {
				status.Append (" | fail panel");
			}
			if (GameScene.Named["WinPanel"].activeSelf) {
				status.Append (" | level_complete: " + Text ("PopupLevelText") + ", " + Text ("PopupScoreText") + ", " + Text ("PopupBallsText"));
			}
			if (RenderSettings.skybox != null) {
				status.Append (" | " + RenderSettings.skybox.name);
			}
			if (Time.timeScale == 0) {
				status.Append (" | time stopped");
			}
			return status.ToString ();
		}

		private static GameManager Game () {
			if (SceneManager.GetActiveScene ().name != "Game") {
				throw new InvalidOperationException ("the Game scene isn't loaded");
			}
			return GameScene.Game;
		}

		private static string Text (string name) {
			return GameScene.Named[name].GetComponent<Text> ().text;
		}
	}
}
