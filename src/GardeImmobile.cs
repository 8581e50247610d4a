/*
 * Makes a stationary guard sweep back and forth around its starting angle and throw a lance at the
 * player character when either of its two sight rays touches it. FixedUpdate turns the object a
 * fixed step each physics tick, starts a reversal through StartChangeSens at each edge, and casts
 * both rays every tick. A hit leads to CalculateAngle, which leads the target and calls
 * LaunchLance, where CalcDirection and RotateImage turn the aim into a force and a sprite angle.
 * The _shoot flag, cleared by CooldownShoot, allows one throw per 0.2 seconds and also holds the
 * sweep meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;


/// <summary>
///Contrôle du déplacement des gardes qui restent sur leur lieu de garde et de la vision de la caméra
/// </summary>
public class GardeImmobile : MonoBehaviour
{

    private int _state;
    /// <summary>
    /// Sweep direction: 1 or -1 while turning, 0 during the pause at an edge; _sensTemp keeps the
    /// last direction so it can be reversed.
    /// </summary>
    private int _sens;
    private int _sensTemp;
    public GameObject _base1;
    public GameObject _base2;
    public GameObject _cible1;
    public GameObject _cible2;
    private bool _arret;
    private RaycastHit2D hitvridniX1;
    private RaycastHit2D hitvridniX2;
    public LayerMask whatIsvridniX;
    private GameObject _lance;
    private GameObject character;
    /// <summary>
    /// Half-width of the sweep in degrees around _rotationDepart.
    /// </summary>
    public float _range;
    public float _forceLancer1;
    public float _forceLancer2;
    private Vector3 _cible;
    private bool _shoot;
    private bool _isShooting;
    private float _rotationZ;
    private float _rotationDepart;

    void Start()
    {
        character = Bibliotheque.bibliotheque["character"];
        _sens = 1;
        _lance = Resources.Load("Prefabs/Foes/LanceFleur") as GameObject;
        // Starting z angle in Unity's 0 to 360 range; every edge check is measured from it.
        _rotationDepart = gameObject.transform.localRotation.eulerAngles.z;
    }

    void FixedUpdate()
    {

        // While GameController.rotationNow is true the guard neither turns nor looks, though the
        // debug lines are still drawn.
        if (!GameController.rotationNow)
        {
            if (!_arret && !_shoot)
            {
                // Turns 0.75 degrees per physics step, and holds still while paused at an edge or
                // right after a throw.
                gameObject.transform.Rotate(new Vector3(0, 0, (_sens) * 0.75f));
            }
            _rotationZ = gameObject.transform.localRotation.eulerAngles.z;

            // Arc fully inside 0 to 360: reverse when passing start+range going up or start-range
            // going down. During the pause _sens is 0, so neither clause fires again.
            if (_rotationDepart > _range && _rotationDepart < 360 - _range)
            {
                if ((gameObject.transform.localRotation.eulerAngles.z > _rotationDepart + _range && _sens == 1) || (gameObject.transform.localRotation.eulerAngles.z < _rotationDepart - _range && _sens == -1 && !_arret))
                {
                    StartChangeSens();
                }
            }
            else if (_rotationDepart >= 0 && _rotationDepart < 360 - _range)
            {
                // Arc wraps below 0. Example start 10, range 30: the arc is 340 to 40, and any
                // angle strictly between 40 and 340 triggers the reversal.
                if (gameObject.transform.localRotation.eulerAngles.z > _rotationDepart + _range)
                {
                    if (gameObject.transform.localRotation.eulerAngles.z < 360 - (_range - _rotationDepart) && !_arret)
                    {
                        StartChangeSens();
                    }
                }
            }
            else
            {
                // Arc wraps above 360. Example start 350, range 30: the reversal triggers for
                // angles strictly between 20 and 320.
                if (gameObject.transform.localRotation.eulerAngles.z > _rotationDepart + _range - 360)
                {
                    if (gameObject.transform.localRotation.eulerAngles.z < _rotationDepart - _range && !_arret)
                    {
                        StartChangeSens();
                    }
                }
            }




            // Each ray runs from a base toward its target point for at most 10 units, limited to
            // the whatIsvridniX layers; only the first collider hit is returned.
            hitvridniX1 = Physics2D.Raycast(_base1.transform.position, _cible1.transform.position - _base1.transform.position, 10.0f, whatIsvridniX);
            hitvridniX2 = Physics2D.Raycast(_base2.transform.position, _cible2.transform.position - _base2.transform.position, 10.0f, whatIsvridniX);
            if (hitvridniX1 || hitvridniX2)
            {
                if ((hitvridniX1 && hitvridniX1.collider.name == "vridniX") || (hitvridniX2 && hitvridniX2.collider.name == "vridniX"))
                {
                    if (!character.GetComponent<CharacterControllerScript>().GetHiding())
                    {
                        _isShooting = true;
                        // The aim is taken from the character's position relative to the guard at
                        // this moment, and the cooldown blocks a second throw for 0.2 seconds.
                        if (!_shoot)
                        {
                            _shoot = true;
                            _cible = character.transform.position - gameObject.transform.position;
                            CalculateAngle(_cible, character);
                            StartCoroutine(CooldownShoot());
                        }
                    }
                }
            }
            else if (!hitvridniX1 && !hitvridniX2)
            {
                _isShooting = false;
            }
        }
        Debug.DrawLine(_base1.transform.position, _cible1.transform.position, Color.blue);
        Debug.DrawLine(_base2.transform.position, _cible2.transform.position, Color.blue);
    }

    void StartChangeSens()
    {
        _arret = true;
        _sensTemp = _sens;
        _sens = 0;
        StartCoroutine(ChangeSens());
    }

    IEnumerator CooldownShoot()
    {
        yield return new WaitForSeconds(0.2f);
        _shoot = false;
    }

    private void CalculateAngle(Vector2 velocity, GameObject cible)
    {

        // alpha is the angle from vertical in degrees. Example velocity (3, 4): d = 5, alpha =
        // asin(0.6), about 36.87.
        float forcelancer = 0;
        float v = Mathf.Abs(velocity.y);
        float u = Mathf.Abs(velocity.x);
        float d = Mathf.Sqrt(Mathf.Pow(v, 2) + Mathf.Pow(u, 2));
        float alpha = (360 / (2 * Mathf.PI)) * Mathf.Asin(u / d);
        float abs = Mathf.Abs(Mathf.Abs(velocity.x) - Mathf.Abs(velocity.y));

        // The aim's x is shifted by the character's getSpeedDirection value to lead a moving
        // target; alpha still comes from the unshifted vector.
        _cible = new Vector2(velocity.x + cible.GetComponent<CharacterControllerScript>().getSpeedDirection(), velocity.y);

        {
            forcelancer = _forceLancer1;
        }

        LaunchLance(_cible, alpha, forcelancer, 0, this.gameObject);


    }

    public void LaunchLance(Vector2 cible, float angle, float forcelancer, int rotationlancer, GameObject parent)
    {
        // Spawned at the guard's position 5 units further along z with the guard's rotation, which
        // RotateImage then replaces.
        GameObject lanceClone = Instantiate(_lance, new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z + 5), gameObject.transform.rotation);
        lanceClone.transform.localScale = new Vector3(1, 1, 1);
        RotateImage(cible, lanceClone, angle);
        lanceClone.GetComponent<Rigidbody2D>().gravityScale = 1;
        lanceClone.GetComponent<Rigidbody2D>().AddForce(CalcDirection(cible) * forcelancer);
        lanceClone.GetComponent<Rigidbody2D>().AddTorque(rotationlancer);
    }

    /// <summary>
    /// Scales the aim so its larger component is plus or minus 1. Example (4, -2) gives (1, -0.5),
    /// so the force along the dominant axis equals forcelancer.
    /// </summary>
    private Vector2 CalcDirection(Vector2 cible)
    {

        Vector2 dir = new Vector2();
        Vector2 ray = cible;
        if (Mathf.Abs(ray.x) > Mathf.Abs(ray.y))
        {
            dir.x = ray.x / Mathf.Abs(ray.x);
            dir.y = ray.y / Mathf.Abs(ray.x);
        }
        else if (Mathf.Abs(ray.x) <= Mathf.Abs(ray.y))
        {
            dir.x = ray.x / Mathf.Abs(ray.y);
            dir.y = ray.y / Mathf.Abs(ray.y);
        }
        return dir;
    }

    /// <summary>
    /// Turns the angle from vertical into a z rotation per quadrant. For (3, 4) with alpha 36.87,
    /// 90 - 36.87 gives 53.13, the vector's heading.
    /// </summary>
    private void RotateImage(Vector2 velocity, GameObject lanceClone, float angle)
    {
        lanceClone.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        if (velocity.x < 0 && velocity.y >= 0)
            lanceClone.transform.Rotate(new Vector3(0, 0, 90 + angle));
        if (velocity.x >= 0 && velocity.y >= 0)
            lanceClone.transform.Rotate(new Vector3(0, 0, 90 - angle));
        if (velocity.x < 0 && velocity.y < 0)
            lanceClone.transform.Rotate(new Vector3(0, 0, -90 - angle));
        if (velocity.x >= 0 && velocity.y < 0)
            lanceClone.transform.Rotate(new Vector3(0, 0, -90 + angle));
    }

    /// <summary>
    /// Reverses only after a one-second pause; _arret stays true until then, blocking further edge
    /// checks.
    /// </summary>
    IEnumerator ChangeSens()
    {
        yield return new WaitForSeconds(1f);
        _sens = -_sensTemp;
        _arret = false;
    }


}
