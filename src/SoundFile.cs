/*
 * Fades an audio source's volume in or out over a given time. FadeIn and FadeOut start a coroutine
 * that sets the target volume and the total distance to travel, then FixedUpdate moves the volume
 * one fixed step per physics tick until it reaches the target. A finished fade-out also stops
 * playback. Music files fade in to half the shared music volume rather than the requested level.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
class SoundData {
	public float volumeFX;
	public float volumeMusic;
}

public class SoundFile : MonoBehaviour {
	protected AudioSource myAudioSource;

	protected float newVolume;
	protected float timeFade;
	protected float volumeBase;
	protected Fade typeFade;
	protected bool isFading;
	protected bool isMusic;
	protected bool _musicFile;


	public enum Fade
	{
		In,  Out
	}

	void Start () {
		isFading = false;
		myAudioSource = gameObject.GetComponent<AudioSource>();

		// Starting silent makes a later fade-in ramp up from zero.
		myAudioSource.volume = 0; //volume nul au départ.
		isMusic = false;
	
	}



	void Update () {
	}

	void FixedUpdate () {

		if (isFading == true) {
			if (typeFade == Fade.In)
			{
				// Example: fading from 0 to 0.5 over a timer of 1 gives a step of 0.01, so about
				// 50 ticks before the volume is snapped to the target.
				if (myAudioSource.volume < newVolume)
					myAudioSource.volume += 0.02f*volumeBase/timeFade;
				else {
					myAudioSource.volume = newVolume;
					isFading = false;
				}
			} else
				if (typeFade == Fade.Out)
			{
				if (myAudioSource.volume > newVolume)
					myAudioSource.volume -= 0.02f*volumeBase/timeFade ;
				else {
					myAudioSource.volume = newVolume;
					myAudioSource.Stop();
					isFading = false;
				}
			}
		}
	}

	public void FadeOut (float fadeTime)
	{
		isMusic = false;

		StartCoroutine(FadeAudio(fadeTime, Fade.Out, 0));
	}

	public void FadeIn (float fadeTime, float newVolume = 0.0f)
	{
		StartCoroutine(FadeAudio(fadeTime, Fade.In, newVolume));
	}

	public IEnumerator FadeAudio (float timer, Fade fadeType, float volumeFade = 0.0f)
	{

		yield return new WaitForSeconds(0.0f);
		
		typeFade = fadeType ;

		if (typeFade == Fade.In) {
			if (_musicFile == true)
				newVolume = SoundControl.control.volumeMusic / 2; // on ne le monte pas à fond pour les musiques (auditif)
			else
				newVolume = volumeFade;
		}
		else if (typeFade == Fade.Out)
				newVolume = 0.0f;

		// A zero timer sets the target volume at once, with no fading.
		if (timer!=0) {
			isFading = true;
			timeFade = timer;
			volumeBase = Mathf.Abs(myAudioSource.volume - newVolume);
				}
		else
				myAudioSource.volume = newVolume;

	}


	public AudioSource GetMyAudio ()
	{
		return myAudioSource;
	}
	public void SetMyAudio (AudioSource theAudio)
	{
		myAudioSource = theAudio;
	}
}
