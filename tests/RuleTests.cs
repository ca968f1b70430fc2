namespace ZaldaTix.RollyBalls.Tests {
	using System.Linq;
	using UnityEngine;
	using Xunit;
	using ZaldaTix.RollyBalls.Host;

	/// <summary>
	/// The rules that play rests on.
	/// </summary>
	public class RuleTests {

		[Fact]
		public void LevelDataReadsEachShapeIntoTheSizesGameManagerIndexes () {
			// Rows 1 to 3 are the circle walls and rows 4 and 5 the straight walls. A 1 marks a
			// removed wall.
			LevelData circle = new LevelData (new TextAsset ("circle 1 3\n001\n000\n000\n000\n010\n"));
			Assert.Equal ((LevelData.Type.Circle, 1, 3, 3, 2), (circle.LevelType, circle.NumInnerRings, circle.NumStraightWalls, circle.RemovedCircleWalls.Count, circle.RemovedStraightWalls.Count));
			Assert.True (circle.RemovedCircleWalls[0][2] && circle.RemovedStraightWalls[1][1] && !circle.RemovedStraightWalls[1][0]);

			// Eight rows of 4, read with Windows line ends: the first four are vertical walls, the
			// last four horizontal.
			LevelData square = new LevelData (new TextAsset ("square 1 1\r\n" + string.Concat (Enumerable.Repeat ("0000\r\n", 7)) + "0001\r\n"));
			Assert.Equal ((LevelData.Type.Square, 1, 1, 4, 4), (square.LevelType, square.GridMiddleSize, square.GridOuterSize, square.RemovedVerticalWalls.Count, square.RemovedHorizontalWalls.Count));
			Assert.True (square.RemovedHorizontalWalls[3][3] && !square.RemovedVerticalWalls[3][3]);

			// Twelve rows: four each of left, right and bottom walls.
			LevelData triangle = new LevelData (new TextAsset ("triangle 1 1\n" + string.Concat (Enumerable.Repeat ("0000\n", 11)) + "1000\n"));
			Assert.Equal ((LevelData.Type.Triangle, 1, 1, 4, 4), (triangle.LevelType, triangle.InnerTriangleSize, triangle.NumOuterTriangles, triangle.RemovedLeftWalls.Count, triangle.RemovedBottomWalls.Count));
			Assert.True (triangle.RemovedBottomWalls[3][0] && !triangle.RemovedRightWalls[3][0]);
		}

		[Fact]
		public void BallsGrowOnceEveryTenLevelsUpToTheMaximum () {
			// Level 2, the last, one level before an increase and 10 balls under the maximum
			Play.Start (Play.Save (1, 140, 1));
			// Two objects of 140 balls score 280, and 140 + 10 reaches the maximum of 150, after
			// which no balls are added. After the last level, play goes back to level 1.
			Play.CompleteLevel (2, 140);
			Assert.Contains ("level_complete: 关卡 2, SCORE: 280, BALLS +10", Program.Status ());
			Program.Click ("Next");
			Assert.StartsWith ("[Game] 关卡 1 | SCORE: 280 | BALLS LEFT: 150", Program.Status ());
			Play.CompleteLevel (3, 150);
			Assert.Contains ("BALLS +0", Program.Status ());
		}

		[Fact]
		public void AddedBallsTakeTheNextMaterialBandByBand () {
			// 31 balls in bands of 15: 15 of ball-0, 15 of ball-1 and 1 of ball-2.
			Play.Start (Play.Save (0, 31, 10));
			Assert.Equal (new string[] { "ball-0:15", "ball-1:15", "ball-2:1" },
				Play.Balls ().GroupBy (b => b.GetComponent<MeshRenderer> ().material.name).Select (g => g.Key + ":" + g.Count ()).OrderBy (s => s));
		}

		[Fact]
		public void OutsideTriggersIgnoreAnotherObjectsBallsAndBallsAlreadyOut () {
			Play.Start ();
			Collider ball = Play.Balls ()[0].GetComponent<Collider> ();
			GameObject otherTrigger = Play.Objects ()[1].parent.gameObject.GetComponentsInChildren<OutsideCollider> ()[0].gameObject;
			// A trigger of another object ignores this ball.
			otherTrigger.SendMessage ("OnTriggerEnter", ball);
			Assert.Contains ("SCORE: 0 | BALLS LEFT: 15", Program.Status ());
			GameObject trigger = Play.Objects ()[0].parent.gameObject.GetComponentsInChildren<OutsideCollider> ()[0].gameObject;
			trigger.SendMessage ("OnTriggerEnter", ball);
			// The second entry of the same ball is ignored, so the score goes up once.
			trigger.SendMessage ("OnTriggerEnter", ball);
			Assert.Contains ("SCORE: 1 | BALLS LEFT: 14", Program.Status ());
		}
	}
}
