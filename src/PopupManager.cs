namespace ZaldaTix.RollyBalls {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Shows the scene's popups by id.
	/// </summary>
	public class PopupManager : SingletonComponent<PopupManager> {

		[SerializeField]
		private List<Popup> popups;

		/// <summary>
		/// onClosed is called with whether the popup was cancelled and the data it hands out.
		/// </summary>
		public void Show (string id, object[] inData, System.Action<bool, object[]> onClosed) {
			for (int i = 0; i < this.popups.Count; i++) {
				if (this.popups[i].id == id) {
					this.popups[i].Show (inData, onClosed);
					return;
				}
			}
		}
	}
}
