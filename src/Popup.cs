/*
 * Shows by activating its object and keeps onClosed until Hide deactivates it and calls back with
 * the cancelled flag and out data; subclasses fill in their content before calling base Show.
 */
namespace ZaldaTix.RollyBalls {
	using UnityEngine;

	/// <summary>
	/// A popup's object: active while it is shown.
	/// </summary>
	public class Popup : MonoBehaviour {

		public string id;

		private System.Action<bool, object[]> onClosed;

		public virtual void Show (object[] inData, System.Action<bool, object[]> onClosed) {
			this.onClosed = onClosed;
			this.gameObject.SetActive (true);
		}

		protected void Hide (bool cancelled, object[] outData) {
			this.gameObject.SetActive (false);
			if (this.onClosed != null) {
				this.onClosed (cancelled, outData);
			}
		}
	}
}
