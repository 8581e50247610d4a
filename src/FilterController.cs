/*
 * Cycles four camera image effects (fisheye, motion blur, blur and vortex) from Unity's standard
 * image effects, each on its own timer. Each effect has a state float: 1 ramps it in, -1 ramps it
 * out, and 0 means idle while a Launch coroutine waits a random delay. Each Launch coroutine sets
 * its state to 0 at once and then sets the target value after the wait. That is why FixedUpdate
 * can start one on every step at a limit without starting duplicates. Nothing runs until
 * ActivateFilter(true) clears _stopAll and launches all four cycles. ActivateFilter(false)
 * disables every effect, including bloom and the second vortex, which are otherwise never touched.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class FilterController : MonoBehaviour
{
    private BloomOptimized _bloomScript;
    private Vortex _vortexScript;
    private Vortex _vortexScript2;
    private BlurOptimized _blurScript;
    private MotionBlur _motionBlurScript;
    private Fisheye _fisheyeScript;

    /// <summary>
    /// The *Effect1 fields are the per-effect states: 1 is ramping in, -1 is ramping out, and 0 is
    /// waiting.
    /// </summary>
    private float _fishEffect1;
    public float _fishX;
    public float _fishY;

    private float _motionEffect1;
    public float _motionValue;

    private float _blurEffect1;
    public float _blurValue;
    private float _valueBlur;
    private float _durationBlurIn;
    /// <summary>
    /// The blur ramps out over 1 s and ramps in over a random 0.5–2 s. Both ramps climb to or fall
    /// from _maxIterations.
    /// </summary>
    private float _durationBlurOut = 1f;
    private float _maxIterations = 3f;

    private float _vortexEffect1;
    public float _vortexAngle;
    private float _valueVortex;
    private float _timeVortex;
    private float _durationVortex = 4f;
    /// <summary>
    /// The vortex angle swings between -100 and 75 degrees while the effect is active.
    /// </summary>
    private float _angleMin = -100f;
    private float _angleMax = 75f;
    private int _sensVortex = -1;
    private float _totalDurationVortex = 20f;

    /// <summary>
    /// This starts true, so FixedUpdate does nothing until ActivateFilter(true).
    /// </summary>
    private bool _stopAll = true;

    void Start ()
    {
        _fisheyeScript = GetComponent<Fisheye>();
        _motionBlurScript = GetComponent<MotionBlur>();
        _blurScript = GetComponent<BlurOptimized>();
        // The order of the Vortex components decides roles: the one at index 1 is animated, and
        // the one at index 0 is only disabled in StopAll.
        _vortexScript = GetComponents<Vortex>()[1];
        _vortexScript2 = GetComponents<Vortex>()[0];
        _bloomScript = GetComponent<BloomOptimized>();
    }

    void FixedUpdate ()
    {
        if(!_stopAll)
        {
            // Effet Fisheye
            if (_fishEffect1 == 1)
            {
                _fisheyeScript.enabled = true;

                if(_fisheyeScript.strengthX < 1f)
                {
                    // Inside FixedUpdate, Time.deltaTime is the fixed step. strengthX therefore
                    // reaches 1 in about 2 s, while strengthY grows half as fast and ends near
                    // 0.5.
                    _fisheyeScript.strengthX += Time.deltaTime/2f;
                    _fisheyeScript.strengthY += Time.deltaTime/4f;
                }
                else
                {
                    // The fisheye holds at its peak for a random 3–8 s, then ramps out.
                    StartCoroutine(LaunchFisheyeEffect(-1f,Random.Range(3f,8f)));
                }
            }

            if (_fishEffect1 == -1)
            {
                if(_fisheyeScript.strengthX > 0f)
                {
                    _fisheyeScript.strengthX -= Time.deltaTime/2f;
                    _fisheyeScript.strengthY -= Time.deltaTime/4f;
                }
                else
                {
                    _fisheyeScript.enabled = false;
                    // Once the fisheye is fully out, it stays off for 6–13 s before ramping in
                    // again.
                    StartCoroutine(LaunchFisheyeEffect(1f,Random.Range(6f,13f)));
                } 
            }

                // Effet Motion Blur
            if (_motionEffect1 == 1)
            {
                _motionBlurScript.enabled = true;

                if(_motionBlurScript.blurAmount < .85f)
                {
                    // The motion blur rises by 1/8 per second, so 0 to 0.85 takes about 6.8 s. It
                    // holds for 3.5 s and then falls at 1 per second, in under a second.
                    _motionBlurScript.blurAmount += Time.deltaTime/8f;
                }
                else
                {
                    StartCoroutine(LaunchMotionEffect(-1f,3.5f));
                }
            }

            if (_motionEffect1 == -1)
            {
                if(_motionBlurScript.blurAmount > 0f)
                {
                    _motionBlurScript.blurAmount -= Time.deltaTime;
                }
                else
                {
                    _motionBlurScript.enabled = false;
                    StartCoroutine(LaunchMotionEffect(1f,Random.Range(6f,13f)));
                } 
            }

            // Effet Blur
            if (_blurEffect1 == 1) {
                _blurScript.enabled = true;

                // Each step adds _valueBlur, the per-step amount from CalculateValueBlur. Past
                // _maxIterations both values are clamped, and the blur holds for 1 s before
                // ramping out.
                if (GetComponent<BlurOptimized>().blurSize <= _maxIterations)
                {
                    _blurScript.blurSize += _valueBlur;
                    _blurScript.blurIterations += _valueBlur/2.5f;
                }
                else
                {
                    _blurScript.blurIterations = _maxIterations/2.5f;
                    _blurScript.blurSize = _maxIterations;
                    StartCoroutine(LaunchBlurEffect(-1f,1f));
                }
            }

            if (_blurEffect1 == -1) {
                if (GetComponent<BlurOptimized>().blurSize > 0f)
                {
                    _blurScript.blurSize -= _valueBlur;
                    _blurScript.blurIterations -= _valueBlur/2.5f;
                }
                else
                {
                    // Both values are pinned to exactly 0 so the next ramp-in starts clean, not
                    // from a small overshoot below zero.
                    _blurScript.blurSize = 0f;
                    _blurScript.blurIterations = 0f;

                    _blurScript.enabled = false;
                    StartCoroutine(LaunchBlurEffect(1f,Random.Range(6f,13f)));
                }
            }

            // Effet Vortex
            if (_vortexEffect1 == 1) {
                _vortexScript.enabled = true;

                // _timeVortex counts how long the current vortex run has lasted. Once it exceeds
                // the randomized _totalDurationVortex, the ramp-out starts with no wait.
                _timeVortex += Time.fixedDeltaTime;

                if(_timeVortex <= _totalDurationVortex)
                {
                    // _sensVortex is the swing direction: -1 moves toward _angleMin and 1 toward
                    // _angleMax. It flips only on the step after a limit is passed, so the angle
                    // can overshoot by up to one step.
                    if (_sensVortex == -1)
                    {
                        if(_vortexScript.angle > _angleMin)
                        {
                            _vortexScript.angle -= _valueVortex;
                        }
                        else
                        {
                            _sensVortex = 1;
                        }
                    }
                    else
                    {
                        if(_vortexScript.angle < _angleMax)
                        {
                            _vortexScript.angle += _valueVortex;
                        }
                        else
                        {
                            _sensVortex = -1 ;
                        }
                    }
                }
                else
                {
                    StartCoroutine(LaunchVortexEffect(-1f,0f));
                }
            }

            if (_vortexEffect1 == -1)
            {
                // The angle walks back toward 0 until it is inside a ±1° band. Then the timer
                // resets and the vortex rests for 6–13 s.
                if(_vortexScript.angle > 1f || _vortexScript.angle < -1f)
                {
                    if(_vortexScript.angle > 0)
                    {
                        _vortexScript.angle -= _valueVortex;
                    }
                    else if(_vortexScript.angle < 0)
                    {
                         _vortexScript.angle += _valueVortex;
                    }
                }
                else
                {
                    _timeVortex = 0f;
                    _vortexScript.enabled = false;
                    StartCoroutine(LaunchVortexEffect(1f,Random.Range(6f,13f)));
                }
            }
        }
    }

    IEnumerator LaunchFisheyeEffect(float value, float timeWait)
    {
        _fishEffect1 = 0f;
        yield return new WaitForSeconds(timeWait);
        _fishEffect1 = value;
    }

    IEnumerator LaunchMotionEffect(float value, float timeWait)
    {
        _motionEffect1 = 0f;
        yield return new WaitForSeconds(timeWait);
        _motionEffect1 = value;
    }

    IEnumerator LaunchBlurEffect(float value, float timeWait)
    {
        _blurEffect1 = 0f;
        yield return new WaitForSeconds(timeWait);
        _blurEffect1 = value;
        if (value == 1)
        {
            _durationBlurIn = Random.Range(0.5f,2f);
            // The step size is recomputed on every launch, so each ramp-in can have a different
            // speed.
            CalculateValueBlur(_durationBlurIn);
        }
        else
        {
            CalculateValueBlur(_durationBlurOut);
        }
    }

    void CalculateValueBlur(float duration)
    {
        // This assumes 0.02 s per FixedUpdate. For a 1 s duration: 3 / (1 / 0.02) = 3 / 50 = 0.06
        // per step, which reaches 3 after 50 steps. For 0.5 s the step is 0.12.
        _valueBlur = _maxIterations / (duration/0.02f);
    }

    IEnumerator LaunchVortexEffect(float value, float timeWait)
    {
        _vortexEffect1 = 0f;
        yield return new WaitForSeconds(timeWait);
        Debug.Log(value);
        _vortexEffect1 = value;
        // These durations are re-rolled on every launch, the ramp-out launch included, so the
        // ramp-out speed also changes. Example: _durationVortex of 2 gives 75 / 100 = 0.75° per
        // step.
        _totalDurationVortex = Random.Range(6f,20f);
        _durationVortex = Random.Range(1f,3f);
        CalculateValueVortex();
    }

    void CalculateValueVortex()
    {
        // The step is based on _angleMax alone, so one full swing to the 75° limit takes roughly
        // _durationVortex seconds at 0.02 s per step.
        _valueVortex = _angleMax / (_durationVortex/0.02f);
    }

    public void ActivateFilter(bool value)
    {
        if(value)
        {
            _stopAll = false;
            StartCoroutine(LaunchFisheyeEffect(1f,Random.Range(6f,13f)));
            StartCoroutine(LaunchMotionEffect(1f,Random.Range(6f,13f)));
            StartCoroutine(LaunchBlurEffect(1f,Random.Range(6f,13f)));
            // The four delays are rolled separately, so the effects start out of phase.
            StartCoroutine(LaunchVortexEffect(1f,Random.Range(6f,13f)));
        }
        else
        {
            StopAll();
        }
    }

    void StopAll()
    {
        // Launch coroutines still pending are not stopped and may still change the state fields.
        // FixedUpdate ignores those fields until the filters are reactivated.
        _stopAll = true;
        _fisheyeScript.enabled = false;
        _motionBlurScript.enabled = false;
        _blurScript.enabled = false;
        _vortexScript.enabled = false;
        _vortexScript2.enabled = false;
        _bloomScript.enabled = false;
    }
}
