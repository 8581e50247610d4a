using UnityEngine;

/// <summary>
/// Sound settings and the music playing, kept across scenes. The cinematic volumes are the ones
/// in use; cutscenes change them, each level starts them again from the player's volumes.
/// </summary>
public class SoundControl : MonoBehaviour {

	public static SoundControl control;

	public string nameMusicPlaying = string.Empty;
	public string nameMusicChambre = string.Empty;

	// The player's volumes.
	public float volumeMusic = 1f;
	public float volumeFX = 1f;
	private float volumeCinematicMusic = 1f;
	private float volumeCinematicFX = 1f;

	void Awake () {
		if (control == null) {
			control = this;
			DontDestroyOnLoad(gameObject);
			volumeCinematicMusic = volumeMusic;
			volumeCinematicFX = volumeFX;
		} else if (control != this) {
			Destroy(gameObject);
		}
	}

	public void setVolumeCinematicMusic (float value) {
		volumeCinematicMusic = value;
	}

	public void setVolumeCinematicFX (float value) {
		volumeCinematicFX = value;
	}

	public float getVolumeCinematicMusic () {
		return volumeCinematicMusic;
	}

	public float getVolumeCinematicFX () {
		return volumeCinematicFX;
	}
}
