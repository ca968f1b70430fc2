namespace ZaldaTix.RollyBalls {
	using UnityEngine;

	/// <summary>
	/// A ball. In play it rolls with physics in its level object; once out, it is moved to where
	/// it falls to.
	/// </summary>
	public class Sphere : MonoBehaviour {

		private const float AnimationTime = 0.5f;

		private Vector3 fromPosition;
		private Vector3 toPosition;
		private float timer;
		private bool isAnimating;
		private System.Action onAnimationFinished;

		public int Index { get; set; }

		public int LevelObjIndex { get; set; }

		public bool IsInPlay { get; private set; }

		/// <summary>
		/// Puts a pooled ball back in play, physics on and still.
		/// </summary>
		public void ResetObj () {
			this.IsInPlay = true;
			this.isAnimating = false;
			Rigidbody body = GetComponent<Rigidbody> ();
			body.isKinematic = false;
			body.velocity = Vector3.zero;
		}

		public void SetMaterial (Material material) {
			GetComponent<MeshRenderer> ().material = material;
		}

		/// <summary>
		/// Takes the ball out of play and moves it to worldPosition, then calls onFinished.
		/// </summary>
		public void AnimateTo (Vector3 worldPosition, System.Action onFinished = null) {
			this.IsInPlay = false;
			GetComponent<Rigidbody> ().isKinematic = true;
			this.fromPosition = this.transform.position;
			this.toPosition = worldPosition;
			this.timer = 0;
			this.isAnimating = true;
			this.onAnimationFinished = onFinished;
		}

		private void Update () {
			if (!this.isAnimating) {
				return;
			}
			this.timer += Time.deltaTime;
			this.transform.position = Vector3.Lerp (this.fromPosition, this.toPosition, this.timer / AnimationTime);
			if (this.timer >= AnimationTime) {
				this.isAnimating = false;
				if (this.onAnimationFinished != null) {
					this.onAnimationFinished ();
				}
			}
		}
	}
}
