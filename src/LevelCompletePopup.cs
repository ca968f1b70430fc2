namespace ZaldaTix.RollyBalls {
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// The "level_complete" popup. Its object is GameManager's WinPanel, so the countdown stops
	/// while it is shown.
	/// </summary>
	public class LevelCompletePopup : Popup {

		[SerializeField]
		private Text levelText;

		[SerializeField]
		private Text scoreText;

		[SerializeField]
		private Text ballsAddedText;

		/// <summary>
		/// inData holds the level number, the score and the balls added.
		/// </summary>
		public override void Show (object[] inData, System.Action<bool, object[]> onClosed) {
			this.levelText.text = "关卡 " + inData[0];
			this.scoreText.text = "SCORE: " + inData[1];
			this.ballsAddedText.text = "BALLS +" + inData[2];
			base.Show (inData, onClosed);
		}

		/// <summary>
		/// The Next button. isClickNext makes GameManager restart the countdown for the next level.
		/// </summary>
		public void NextButtonOnClick () {
			SoundManager.Instance.Play ("btn-click");
			GameManager.isClickNext = true;
			Hide (false, null);
		}
	}
}
