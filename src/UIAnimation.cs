namespace ZaldaTix.RollyBalls {
	using UnityEngine;

	/// <summary>
	/// Moves one UI value frame by frame, a RectTransform's y or a CanvasGroup's alpha, after
	/// startDelay and over duration. It is a component of the animated object and removes itself
	/// when it finishes.
	/// </summary>
	public class UIAnimation : MonoBehaviour {

		public float startDelay;
		public System.Action<GameObject> OnAnimationFinished;

		private RectTransform rectTransform;
		private CanvasGroup canvasGroup;
		private float from;
		private float to;
		private float duration;
		private float timer;
		private bool isPlaying;

		public static UIAnimation PositionY (RectTransform rectTransform, float toY, float duration) {
			UIAnimation animation = Create (rectTransform.gameObject, rectTransform.anchoredPosition.y, toY, duration);
			animation.rectTransform = rectTransform;
			return animation;
		}

		public static UIAnimation Alpha (GameObject obj, float fromAlpha, float toAlpha, float duration) {
			UIAnimation animation = Create (obj, fromAlpha, toAlpha, duration);
			animation.canvasGroup = obj.GetComponent<CanvasGroup> ();
			return animation;
		}

		private static UIAnimation Create (GameObject obj, float from, float to, float duration) {
			UIAnimation animation = obj.AddComponent<UIAnimation> ();
			animation.from = from;
			animation.to = to;
			animation.duration = duration;
			return animation;
		}

		/// <summary>
		/// Sets the start value at once, so that a pooled object that faded out shows again.
		/// </summary>
		public void Play () {
			this.timer = 0;
			this.isPlaying = true;
			SetValue (this.from);
		}

		private void Update () {
			if (!this.isPlaying) {
				return;
			}
			this.timer += Time.deltaTime;
			SetValue (Mathf.Lerp (this.from, this.to, (this.timer - this.startDelay) / this.duration));
			if (this.timer >= this.startDelay + this.duration) {
				this.isPlaying = false;
				Destroy (this);
				if (this.OnAnimationFinished != null) {
					this.OnAnimationFinished (this.gameObject);
				}
			}
		}

		private void SetValue (float value) {
			if (this.rectTransform != null) {
				this.rectTransform.anchoredPosition = new Vector2 (this.rectTransform.anchoredPosition.x, value);
			} else {
				this.canvasGroup.alpha = value;
			}
		}
	}
}
