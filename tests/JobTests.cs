namespace ZaldaTix.RollyBalls.Tests {
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using Xunit;
	using ZaldaTix.RollyBalls.Host;

	/// <summary>
	/// One test for each thing the game does, played through the host.
	/// </summary>
	public class JobTests {

		[Fact]
		public void StartBuildsLevelOneWithItsBallsOnTheFirstObject () {
			Play.Start ();
			// At the start the countdown shows one second under TotalTime (89s for 90), and the
			// slider shows the share left, 90 / 90 = 1.00.
			Assert.StartsWith ("[Game] 关卡 1 | SCORE: 0 | BALLS LEFT: 15 | 89s slider 1.00 | object 0 | notches ●○○ | z 0.0", Program.Status ());
			Assert.Equal (90, Play.Game.TotalTime);
			List<Transform> objects = Play.Objects ();
			Assert.Equal (new float[] { 0, 90, 90 }, objects.Select (o => o.localEulerAngles.x));
			Assert.Equal (0, objects[0].position.y, 3);
			Assert.Equal (15, Play.Balls ().Count);
		}

		[Fact]
		public void EachObjectIsBuiltFromItsLevelFile () {
			Play.Start ();
			// 1-1: 28 ring sections of 10 pieces and 9 radial walls. 1-2: 84 walls less 31 removed
			// and the 4 inside the middle. 1-3: 45 walls less 11 removed and the 3 inside the middle.
			int[] walls = { 289, 49, 31 };
			List<Transform> objects = Play.Objects ();
			for (int i = 0; i < 3; i++) {
				MeshCollider[] pieces = objects[i].gameObject.GetComponentsInChildren<MeshCollider> ();
				Assert.Equal (walls[i], pieces.Length);
				List<Vector3> vertices = new List<Vector3> ();
				Assert.All (pieces, piece => {
					piece.GetComponent<MeshFilter> ().mesh.GetVertices (vertices);
					// Each wall piece is a convex box: 6 faces of 4 vertices give 24.
					Assert.True (piece.convex && vertices.Count == 24);
				});
				Assert.Equal (2, objects[i].gameObject.GetComponentsInChildren<BoxCollider> ().Length);
				Assert.Equal (6, objects[i].parent.gameObject.GetComponentsInChildren<OutsideCollider> ().Length);
			}
		}

		[Fact]
		public void DragTurnsTheActiveObjectByHalfTheSweepExceptDuringTheTransition () {
			Play.Start ();
			// From right of the centre to above it: a 90 degree sweep
			Program.Drag (new Vector2 (640, 960), new Vector2 (540, 1060));
			// Half of the 90 degree sweep.
			Assert.Equal (45, Play.Game.ActiveMainLevelObject.transform.localEulerAngles.z, 3);
			Program.Out (15);
			// 0.6 s after the last ball, the next object is active but still coming up (its angles
			// settle a second later), so this drag must leave it unturned.
			Program.Wait (0.6f);
			Program.Drag (new Vector2 (640, 960), new Vector2 (540, 1060));
			Assert.Equal (0, Play.Game.ActiveMainLevelObject.transform.localEulerAngles.z);
		}

		[Fact]
		public void ABallThatLeavesScoresOneShowsAPlusOneAndFallsTowardsTheNextObject () {
			Play.Start ();
			Assert.Contains ("[sound] ball-out", Play.Output (() => Program.Out (1)));
			Assert.Contains ("SCORE: 1 | BALLS LEFT: 14", Program.Status ());
			UnityEngine.UI.Text text = GameScene.Named["BallScoreTexts"].GetComponentsInChildren<UnityEngine.UI.Text> ().Single ();
			float y = text.rectTransform.anchoredPosition.y;
			Program.Wait (0.9f);
			Assert.True (text.rectTransform.anchoredPosition.y > y + 80 && text.GetComponent<CanvasGroup> ().alpha < 0.7f);
			// The ball that left is no longer in play, and 0.9 s later it sits at y = -15.
			Assert.Equal (-15, Play.Game.ActiveMainLevelObject.GetComponentsInChildren<Sphere> ().Single (b => !b.IsInPlay).transform.position.y, 3);
			Program.Wait (0.2f);
			// 1.1 s after it appeared, the text is deactivated, not destroyed.
			Assert.False (text.gameObject.activeSelf);
		}

		[Fact]
		public void WhenTheLastBallHasFallenTheNextObjectComesUpWithAllTheBalls () {
			Play.Start ();
			Program.Out (15);
			Program.Wait (0.6f);
			Assert.Contains ("BALLS LEFT: 15 | ", Program.Status ());
			Assert.Contains ("object 1 | notches ✓●○", Program.Status ());
			Assert.Equal (15, Play.Balls ().Count);
			Program.Wait (1);
			List<Transform> objects = Play.Objects ();
			Assert.Equal (new float[] { 270, 0, 90 }, objects.Select (o => o.localEulerAngles.x));
			Assert.Equal (0, objects[1].position.y, 3);
		}

		[Fact]
		public void AfterTheLastObjectThePopupShowsTheLevelAndNextStartsLevelTwo () {
			Play.Start ();
			// Three objects with 15 balls out each give a score of 45.
			Assert.Contains ("[sound] level-complete", Play.Output (() => Play.CompleteLevel (3, 15)));
			Assert.Contains ("level_complete: 关卡 1, SCORE: 45, BALLS +0", Program.Status ());
			float timeLeft = Play.Game.LimitTime;
			Program.Wait (1);
			// The countdown stands still while the popup is shown.
			Assert.Equal (timeLeft, Play.Game.LimitTime);
			// Taken before Next, which must leave the old walls' meshes empty.
			Mesh wall = Play.Objects ()[0].gameObject.GetComponentsInChildren<MeshFilter> ()[0].mesh;
			Program.Click ("Next");
			List<Vector3> vertices = new List<Vector3> ();
			wall.GetVertices (vertices);
			Assert.Empty (vertices);
			// Level 2 has 35 seconds, shown as 34s, and the score of 45 carries over.
			Assert.StartsWith ("[Game] 关卡 2 | SCORE: 45 | BALLS LEFT: 15 | 34s", Program.Status ());
			Assert.Contains ("notches ●○ | z 0.0 | skybox-", Program.Status ());
			Assert.Equal (35, Play.Game.TotalTime);
			Program.Out (1);
			Assert.Contains ("SCORE: 46", Program.Status ());
		}

		[Fact]
		public void TheCountdownFallsAndAtZeroTheFailPanelShowsWithOneAdEvent () {
			Play.Start ();
			Program.Wait (10);
			// After 10 s, 90 - 10 = 80 are left, shown as 79s, and 80 / 90 gives the slider 0.89.
			Assert.Contains ("| 79s slider 0.89 |", Program.Status ());
			int ads = ADInterface.Instance.Events.Count;
			// 91 s in all passes the 90 s limit. Staying at zero must not send the fail ad again.
			Program.Wait (81);
			Assert.Contains ("fail panel", Program.Status ());
			Assert.Equal (new string[] { "SceneVideoAD Fail" }, ADInterface.Instance.Events.Skip (ads));
		}

		[Fact]
		public void PauseStopsTimeAndContinueResumesIt () {
			Play.Start ();
			Assert.Contains ("[sound] btn-click", Play.Output (() => Program.Click ("Pause")));
			Assert.Contains ("pause panel", Program.Status ());
			float timeLeft = Play.Game.LimitTime;
			Program.Wait (1);
			Assert.Equal (timeLeft, Play.Game.LimitTime);
			Assert.Contains ("[sound] btn-click", Play.Output (() => Program.Click ("Continue")));
			Program.Wait (1);
			Assert.EndsWith ("| z 0.0", Program.Status ());
			Assert.True (Play.Game.LimitTime < timeLeft - 0.9f);
		}

		[Fact]
		public void RetryRestartsTheLevelKeepingTheScoreAndOnlyRetryButtonSendsTheResetAd () {
			Play.Start ();
			Program.Out (15);
			Program.Wait (1.6f);
			Program.Out (2);
			int ads = ADInterface.Instance.Events.Count;
			Program.Click ("Pause");
			Program.Click ("PauseRetry");
			// 15 from the first object and 2 from the second make 17, kept through the retry.
			Assert.StartsWith ("[Game] 关卡 1 | SCORE: 17 | BALLS LEFT: 15 | 89s slider 1.00 | object 0 | notches ●○○ | z 0.0", Program.Status ());
			Assert.Equal (ads, ADInterface.Instance.Events.Count);
			// Running out of time sends the fail ad. The fail panel's retry then sends the reset
			// ad, while the pause panel's retry sent none.
			Program.Wait (91);
			Program.Click ("RetryButton");
			Assert.Equal (new string[] { "SceneVideoAD Fail", "SceneVideoAD Reset" }, ADInterface.Instance.Events.Skip (ads));
			Assert.EndsWith ("notches ●○○ | z 0.0", Program.Status ());
		}

		[Fact]
		public void HomeRestoresTimeAndLoadsTheMenu () {
			Play.Start ();
			Program.Click ("Pause");
			Program.Click ("Home");
			Assert.Equal ("[Menu]", Program.Status ());
			// Pause stopped time, so Home must set the scale back to 1.
			Assert.Equal (1, Time.timeScale);
		}

		[Fact]
		public void TheNextStartResumesTheSavedObjectWithTheBallsNotYetOut () {
			string folder = Play.Start ();
			Program.Out (15);
			Program.Wait (1.6f);
			Program.Out (3);
			Program.Wait (1);
			Play.Start (folder);
			// The save holds object 1 with 3 of its balls out: the score is 15 + 3 = 18 with 12
			// balls left, and the countdown starts afresh.
			Assert.Contains ("SCORE: 18 | BALLS LEFT: 12 | 89s slider 1.00 | object 1 | notches ✓●○", Program.Status ());
			Assert.Equal (12, Play.Balls ().Count);
			Assert.Equal (0, Play.Game.ActiveMainLevelObject.transform.position.y, 3);
		}
	}
}
