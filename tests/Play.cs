using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace ZaldaTix.RollyBalls.Tests {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using UnityEngine;
	using ZaldaTix.RollyBalls.Host;

	/// <summary>
	/// Starts the game as the host does, each test with its own save folder, and reads the scene.
	/// </summary>
	public static class Play {

		/// <summary>
		/// Closes the scene that an earlier test left (it saves into that test's folder), then starts.
		/// </summary>
		public static string Start (string folder = null) {
			Engine.Quit ();
			Time.timeScale = 1;
			folder = folder ?? Directory.CreateTempSubdirectory ("rollyballs").FullName;
			Program.Start (folder);
			return folder;
		}

		/// <summary>
		/// A new folder holding a save at the start of a level.
		/// </summary>
		public static string Save (int level, int total, int left) {
			string folder = Directory.CreateTempSubdirectory ("rollyballs").FullName;
			File.WriteAllText (Path.Combine (folder, "save.json"), "{\"game\":{\"activeLevelIndex\":" + level + ",\"activeLevelObjIndex\":0,\"numSpheresTotal\":"
				+ total + ",\"numSpheresOut\":0,\"score\":0,\"numLevelsLeftTillBallIncrease\":" + left + "}}");
			return folder;
		}

		public static GameManager Game {
			get { return GameScene.Game; }
		}

		/// <summary>
		/// The level's main objects, in order.
		/// </summary>
		public static List<Transform> Objects () {
			Transform level = Game.ActiveMainLevelObject.transform.parent.parent;
			List<Transform> objects = new List<Transform> ();
			for (int i = 0; i < level.childCount; i++) {
				if (level.GetChild (i).gameObject.name == "level-object-container") {
					objects.Add (level.GetChild (i).GetChild (0));
				}
			}
			return objects;
		}

		/// <summary>
		/// The balls of the active object that are still in play.
		/// </summary>
		public static List<Sphere> Balls () {
			return new List<Sphere> (Game.ActiveMainLevelObject.GetComponentsInChildren<Sphere> ()).FindAll (b => b.IsInPlay);
		}

		/// <summary>
		/// Every ball of each object out, and each fall and transition waited for.
		/// </summary>
		public static void CompleteLevel (int objects, int balls) {
			for (int i = 0; i < objects; i++) {
				Program.Out (balls);
				Program.Wait (1.6f);
			}
		}

		public static string Output (Action action) {
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter ();
			Console.SetOut (output);
			try {
				action ();
			} finally {
				Console.SetOut (console);
			}
			return output.ToString ();
		}
	}
}
