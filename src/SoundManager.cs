namespace ZaldaTix.RollyBalls {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Plays the scene's clips by id, each clip's name being its id, through the AudioSource on
	/// this object.
	/// </summary>
	public class SoundManager : SingletonComponent<SoundManager> {

		[SerializeField]
		private List<AudioClip> soundClips;

		public void Play (string id) {
			for (int i = 0; i < this.soundClips.Count; i++) {
				if (this.soundClips[i].name == id) {
					GetComponent<AudioSource> ().PlayOneShot (this.soundClips[i]);
					return;
				}
			}
		}
	}
}
