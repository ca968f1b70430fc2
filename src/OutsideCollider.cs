namespace ZaldaTix.RollyBalls {
	using UnityEngine;

	/// <summary>
	/// A trigger outside one level object. It reports each ball of that object that reaches it
	/// while in play, once.
	/// </summary>
	public class OutsideCollider : MonoBehaviour {

		public System.Action<Sphere> OnSphereCollided;

		public int LevelObjIndex { get; set; }

		private void OnTriggerEnter (Collider other) {
			Sphere sphere = other.GetComponent<Sphere> ();
			if (sphere != null && sphere.IsInPlay && sphere.LevelObjIndex == this.LevelObjIndex) {
				this.OnSphereCollided (sphere);
			}
		}
	}
}
