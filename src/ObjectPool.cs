namespace ZaldaTix.RollyBalls {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Instances of one prefab, kept under parent while inactive and handed out again.
	/// </summary>
	public class ObjectPool {

		public enum PoolBehaviour {
			GameObject
		}

		private GameObject prefab;
		private Transform parent;
		private List<GameObject> instances = new List<GameObject> ();

		public ObjectPool (GameObject prefab, int initialSize, Transform parent, PoolBehaviour behaviour) {
			this.prefab = prefab;
			this.parent = parent;
			for (int i = 0; i < initialSize; i++) {
				CreateObject ().SetActive (false);
			}
		}

		/// <summary>
		/// One of the inactive instances, made active, or a new one.
		/// </summary>
		public T GetObject<T> () {
			for (int i = 0; i < this.instances.Count; i++) {
				if (!this.instances[i].activeSelf) {
					this.instances[i].SetActive (true);
					return this.instances[i].GetComponent<T> ();
				}
			}
			return CreateObject ().GetComponent<T> ();
		}

		public void ReturnAllObjectsToPool () {
			for (int i = 0; i < this.instances.Count; i++) {
				this.instances[i].SetActive (false);
				this.instances[i].transform.SetParent (this.parent, false);
			}
		}

		/// <summary>
		/// Deactivates obj, so that its pool hands it out again.
		/// </summary>
		public static void ReturnObjectToPool (GameObject obj) {
			obj.SetActive (false);
		}

		private GameObject CreateObject () {
			GameObject obj = Object.Instantiate (this.prefab, this.parent, false);
			this.instances.Add (obj);
			return obj;
		}
	}
}
