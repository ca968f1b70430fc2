namespace ZaldaTix.RollyBalls {
	using UnityEngine;

	/// <summary>
	/// One level object's mark: active shows for the current object, completed for earlier ones.
	/// </summary>
	public class LevelNotch : MonoBehaviour {

		public GameObject active;

		public GameObject completed;
	}
}
