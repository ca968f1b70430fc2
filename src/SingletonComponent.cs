namespace ZaldaTix.RollyBalls {
	using UnityEngine;

	/// <summary>
	/// A component of which the scene holds one, reached through Instance.
	/// </summary>
	public class SingletonComponent<T> : MonoBehaviour where T : SingletonComponent<T> {

		public static T Instance { get; private set; }

		protected virtual void Awake () {
			Instance = (T)this;
		}
	}
}
