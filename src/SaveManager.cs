namespace ZaldaTix.RollyBalls {
	using System.Collections.Generic;
	using System.IO;
	using System.Text.Json;
	using UnityEngine;

	/// <summary>
	/// Keeps one JSON file under Application.persistentDataPath with each registered saveable's
	/// data under its SaveId. The file is written when this object is destroyed, which a scene
	/// change and quitting both do.
	/// </summary>
	public class SaveManager : SingletonComponent<SaveManager> {

		private List<ISaveable> saveables = new List<ISaveable> ();

		private string SaveFilePath {
			get { return Path.Combine (Application.persistentDataPath, "save.json"); }
		}

		public void Register (ISaveable saveable) {
			this.saveables.Add (saveable);
		}

		/// <summary>
		/// The data saved under the saveable's SaveId, or null when there is none.
		/// </summary>
		public JSONNode LoadSave (ISaveable saveable) {
			if (!File.Exists (this.SaveFilePath)) {
				return null;
			}
			return JSONNode.Parse (File.ReadAllText (this.SaveFilePath))[saveable.SaveId];
		}

		private void OnDestroy () {
			Dictionary<string, object> data = new Dictionary<string, object> ();
			for (int i = 0; i < this.saveables.Count; i++) {
				data[this.saveables[i].SaveId] = this.saveables[i].Save ();
			}
			File.WriteAllText (this.SaveFilePath, JsonSerializer.Serialize (data));
		}
	}
}
