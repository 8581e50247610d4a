/*
 * Cutscene action that sets the cutscene music or effects volume in SoundControl and optionally
 * resumes the cutscene manager.
 */
using UnityEngine;

public class ActionChangeVolume : MonoBehaviour {

	private bool _isMusic;
	private float _newVolume;
	
	public void ChangeVolume(int numCutscene, bool isMusic = false, float newVolume = 0, bool suite = false, float pause = 0) {
		_isMusic = isMusic;
		_newVolume = newVolume;

		// Music volume is scaled by the stored volumeMusic before SoundScript is told to update.
		// For example, 0.5 with volumeMusic 0.8 gives 0.4. Effect volume is passed unscaled.
		if(_isMusic) {
			SoundControl.control.setVolumeCinematicMusic(SoundControl.control.volumeMusic*_newVolume);
			SoundScript.instance.UpdateVolume(0);
		}
		else {
			SoundControl.control.setVolumeCinematicFX(_newVolume);
		}

		if(suite) {
			StartCoroutine(GameObject.Find("Manager_" + numCutscene).GetComponent<CinematicManager>().WaitPause(pause, "changeVolume"));
		}
	}
	
	[System.Serializable]
	public class ChangeVolumeData : ActionCinematic {
		
		public bool _isMusic;
		public float _newVolume;
		
		
		public ChangeVolumeData(int numCutscene = 0) : base(0) {
			_numCutscene = numCutscene;
		}
		
		public override void Launch() {
			Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<ActionChangeVolume>().ChangeVolume(_numCutscene, _isMusic, _newVolume, _suite, _pause);
		}
		
	}
}
