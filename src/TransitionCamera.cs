/*
 * Fades a black or white CanvasGroup and can wind or unwind a Vortex effect on the main camera,
 * advancing both in FixedUpdate. TransitionFadeIn picks the group, resets the swirl counters and
 * raises flags. FixedUpdate then steps alpha until it reaches 0 or 1. When a chained (_suite) fade
 * ends, it starts WaitPause on the CinematicManager of the object named "Manager_" plus the
 * cutscene number.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class TransitionCamera : MonoBehaviour
{



	private int _numCutscene;
	private bool _suite;

	private bool _fadein;

	public CanvasGroup _myCGBlack;
	public CanvasGroup _myCGWhite;
	private CanvasGroup _myCG;
	private float _duration, _pause;

	private bool _transition_in, _transition_out;
	private bool _transitionVortex, _vortexIn, _vortexOut;
	private int i = 0;
	private float valeur = 2f;
	private float multi = 1f;


	void Start()
	{

		_suite = false;


		if (TryAgainScript.instance != null && TryAgainScript.instance.alreadyDead)
		{



		}
	}

	void FixedUpdate()
	{


		if (_transition_in)
			{
		FadeIn(_duration);
		// A fade-in lowers alpha, so it can overshoot below 0; clamping keeps the end state exact.
		if (_myCG.alpha <= 0f)
		{
			_myCG.alpha = 0f;
			  _transition_in = false;
			  if (_suite)
			  {
				  StartCoroutine(GameObject.Find("Manager_" + _numCutscene.ToString()).GetComponent<CinematicManager>().WaitPause(_pause, "Transition", false));
			  }
		}
			}




		if (_transition_out)
			{

		FadeOut(_duration);
		if (_myCG.alpha >= 1f)
		{
			_myCG.alpha = 1f;
			_transition_out = false;
			if (_suite)
			{
				StartCoroutine(GameObject.Find("Manager_" + _numCutscene.ToString()).GetComponent<CinematicManager>().WaitPause(_pause, "Transition", false));
			}
		}
			}

		if (_transitionVortex)
		{

			if (_vortexOut)
			{
				i += 1;
				// The swirl speeds up faster over time: valeur grows 0.001 per step for steps
				// 1–24, 0.002 from step 25 and 0.004 from step 50.
				if (i % 25 == 0 && i != 0)
				{
					multi *= 2f;
				}
					Camera.main.GetComponent<Vortex>().angle += valeur;
				valeur += 0.001f*multi;

			}

			if (_vortexIn)
			{
				// Unwinding ignores duration and stops only once angle reaches 0; the steps grow
				// as 2, 2.2, 2.4 and so on.
				if (Camera.main.GetComponent<Vortex>().angle > 0)
				{
					Camera.main.GetComponent<Vortex>().angle -= valeur;
					valeur += 0.2f;
				}
				else
				{
					Camera.main.GetComponent<Vortex>().angle = 0f;
					_transitionVortex = false;
				}
			}
		}
	}

	public void TransitionFadeIn(float duration = 0, bool fadein = true, int numCG = 0, bool vortex = false, bool suite = false, float pause = 0f, int numCutscene = 0)
	{
		if (numCG == 1)
		{
			_myCG = _myCGWhite;

		}
		else
		{
			_myCG = _myCGBlack;
		}
		_numCutscene = numCutscene;
		_suite = suite;
		_pause = pause;

		_transitionVortex = vortex;
		// Each transition's swirl starts again from the first step.
		i = 0;
		valeur = 2f;
		multi = 1f;

		if (fadein)
		{
			_transition_in = true;

			_vortexIn = true;
			_vortexOut = false;

			// A fade-in starts fully opaque and a fade-out fully transparent, so each fade covers
			// the whole range.
			_myCG.alpha = 1f;
		}
		
		else
		{
			_transition_out = true;

			_vortexIn = false;
			_vortexOut = true;
			
			_myCG.alpha = 0f;
		}

		_duration = duration;

	}
		



	void FadeIn(float value)
	{


		value = calculAjout(value);


		_myCG.alpha -= value;
	}

	void FadeOut(float value)
	{
		value = calculAjout(value);
		_myCG.alpha += value;

	}

	/// <summary>
	/// Duration 2 gives 0.01 per call, so alpha needs 100 FixedUpdate calls to go from 1 to 0.
	/// </summary>
	float calculAjout(float duration)
	{
		return 0.02f/duration;
	}


	[System.Serializable]
	public class TransitionCameraData : ActionCinematic
	{
		public int _numCG;

		public float _duration;

		public bool _fadein;
		public bool _vortex;



		public TransitionCameraData(int numCutscene = 0) : base(0)
		{
			_numCutscene = numCutscene;
		}

		override public void Launch()
		{

			// _suite, _pause and _numCutscene come from the ActionCinematic base class.
			Camera.main.GetComponent<TransitionCamera>().TransitionFadeIn(_duration, _fadein, _numCG, _vortex, _suite, _pause, _numCutscene);

		}

	}

}
