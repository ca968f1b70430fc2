namespace ZaldaTix.RollyBalls {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// One level file: a first line "circle A B", "square A B" or "triangle A B", then one line of
	/// 0s and 1s per inner list of the wall sets, 1 for a removed wall. A and B are NumInnerRings
	/// and NumStraightWalls, GridMiddleSize and GridOuterSize, or InnerTriangleSize and
	/// NumOuterTriangles.
	/// </summary>
	public class LevelData {

		public enum Type {
			Circle,
			Square,
			Triangle
		}

		public Type LevelType { get; private set; }

		public int NumInnerRings { get; private set; }
		public int NumStraightWalls { get; private set; }
		public List<List<bool>> RemovedCircleWalls { get; private set; }
		public List<List<bool>> RemovedStraightWalls { get; private set; }

		public int GridMiddleSize { get; private set; }
		public int GridOuterSize { get; private set; }
		public List<List<bool>> RemovedVerticalWalls { get; private set; }
		public List<List<bool>> RemovedHorizontalWalls { get; private set; }

		public int InnerTriangleSize { get; private set; }
		public int NumOuterTriangles { get; private set; }
		public List<List<bool>> RemovedLeftWalls { get; private set; }
		public List<List<bool>> RemovedRightWalls { get; private set; }
		public List<List<bool>> RemovedBottomWalls { get; private set; }

		private string[] lines;
		private int nextLine = 1;

		public LevelData (TextAsset levelFile) {
			this.lines = levelFile.text.Split (new char[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries);
			string[] header = this.lines[0].Split (' ', System.StringSplitOptions.RemoveEmptyEntries);
			this.LevelType = (Type)System.Enum.Parse (typeof (Type), header[0], true);
			int a = int.Parse (header[1]);
			int b = int.Parse (header[2]);

			switch (this.LevelType) {
				case Type.Circle:
					this.NumInnerRings = a;
					this.NumStraightWalls = b;
					this.RemovedCircleWalls = ReadWalls (a + 2);
					this.RemovedStraightWalls = ReadWalls (a + 1);
					break;
				case Type.Square:
					// Indexed [x][y], with one more column and row for the closing walls
					this.GridMiddleSize = a;
					this.GridOuterSize = b;
					this.RemovedVerticalWalls = ReadWalls (a + 2 * b + 1);
					this.RemovedHorizontalWalls = ReadWalls (a + 2 * b + 1);
					break;
				case Type.Triangle:
					// Indexed [row][column]
					this.InnerTriangleSize = a;
					this.NumOuterTriangles = b;
					this.RemovedLeftWalls = ReadWalls (a + 3 * b);
					this.RemovedRightWalls = ReadWalls (a + 3 * b);
					this.RemovedBottomWalls = ReadWalls (a + 3 * b);
					break;
			}
		}

		private List<List<bool>> ReadWalls (int count) {
			List<List<bool>> walls = new List<List<bool>> ();
			for (int i = 0; i < count; i++, this.nextLine++) {
				List<bool> removed = new List<bool> ();
				foreach (char c in this.lines[this.nextLine]) {
					removed.Add (c == '1');
				}
				walls.Add (removed);
			}
			return walls;
		}
	}
}
