/*
 * Makes the objects in _naqqs throw lances, one after another, at the first trigger collider named
 * ancetre that enters this zone. Start sets PrepareLaunch on each one's deepest-child animator. On
 * entry the zone's PolygonCollider2D is destroyed so it fires once, and ShootLance steps compteur
 * through the array every 0.1 seconds, aiming with CalculateAngle and calling
 * NaqqScript.LaunchLance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroupLance : MonoBehaviour { 
public GameObject[] _naqqs;
    public float _forceLancer1;
    public float _forceLancer2;
    private float _forcelancer;

    private Vector3 _cible;
    public int _rotationLancer;

    private float _angle;

    private int compteur;
    private float dif;

    void Start()
    {
       
        foreach(GameObject naqq in _naqqs)
        {
            naqq.GetComponentsInChildren<Transform>()[naqq.GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>().SetBool("PrepareLaunch", true);

        }
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name == "ancetre" && other.isTrigger == true)
        {
            Destroy(GetComponent<PolygonCollider2D>());
            StartCoroutine(ShootLance(other.gameObject));
        }
    }

    private void CalculateAngle(Vector2 velocity, GameObject cible)
    {
        float height = Mathf.Abs(velocity.y);
        float width = Mathf.Abs(velocity.x);
        float hypo = Mathf.Sqrt(Mathf.Pow(height, 2) + Mathf.Pow(width, 2));
        // angle is the aim's deviation from vertical in degrees, from 0 to 90.
        float angle = 360 / (2 * Mathf.PI) * Mathf.Asin(width / hypo);
        _angle = angle;

        dif = Mathf.Abs(Mathf.Abs(velocity.x) - Mathf.Abs(velocity.y));

        if (velocity.x > 0 && velocity.y > 0)
        {
            // An aim within 20 degrees of horizontal is raised and uses _forceLancer2. For (10,
            // 2): angle is about 78.7 and dif is 8, so the aim becomes (19, 18).
            if (90 - angle < 20f)
            {
                _cible = new Vector2(velocity.x + 1f + dif, velocity.y + 8f + dif);
                _forcelancer = _forceLancer2;
            }
            else
            {
                // _cible already equals velocity here, because ShootLance stores it before the
                // call, so this adds dif to its y.
                _cible = new Vector2(_cible.x, _cible.y + dif);
                _forcelancer = _forceLancer1;
            }
        }
        if (velocity.x <= 0 && velocity.y > 0)
        {
            if (-90 + angle > -20)
            {
                _cible = new Vector2(velocity.x - 1f - dif, velocity.y + 8f + dif);
                _forcelancer = _forceLancer2;
            }
            else
            {
                _cible = new Vector2(_cible.x, _cible.y + dif);
                _forcelancer = _forceLancer1;
            }
        }
        // Aims that point downward keep their vector and use _forceLancer1.
        if (velocity.x <= 0 && velocity.y <= 0)
        {
            _cible = new Vector2(_cible.x, _cible.y);
            _forcelancer = _forceLancer1;
        }
        if (velocity.x > 0 && velocity.y <= 0)
        {
            _cible = new Vector2(_cible.x, _cible.y);
            _forcelancer = _forceLancer1;
        }
    }

    private IEnumerator ShootLance(GameObject cible)
    {
        if (_naqqs[compteur] != null  && !_naqqs[compteur].GetComponent<NaqqScript>().getIsEnded()) 
        {
            _cible = cible.transform.position - _naqqs[compteur].transform.position;

            CalculateAngle(_cible, cible);
            _naqqs[compteur].GetComponent<NaqqScript>().LaunchLance(_cible, _angle, _forcelancer, _rotationLancer, gameObject);
            
        }
        // compteur advances even past null or ended entries; each call starts the next as a new
        // coroutine until the array is exhausted.
        compteur++;
        yield return new WaitForSeconds(0.1f);
        if (compteur <_naqqs.Length )
        {
            StartCoroutine(ShootLance(cible));
        }
    }
	}
