/*
 * Every 5 s, while this object's ExitController still reports a nonzero numberTarget, this spawns
 * a pickup effect here and asks the RotationController to run Rotation with sens. The effect goes
 * under the grandparent and is destroyed 2 s later. The wait then starts again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RotationNaqq : MonoBehaviour
{
    GameObject rotationController;
    GameObject prefabExplode;

    /// <summary>
    /// Direction passed to Rotation. It stays 1 in this class.
    /// </summary>
    int sens = 1;
    // Use this for initialization
    void Start ()
    {
        rotationController = Bibliotheque.bibliotheque["rotationController"];
        prefabExplode = Resources.Load("Prefabs/FX/sphereRot_ramassage") as GameObject;
        StartCoroutine(StartRotation());

    }
    void Update()
    {

    }

    IEnumerator StartRotation()
    {
        yield return new WaitForSeconds(5f);
        // Checked after each wait. Once it reads 0, no new StartRotation is started, so the loop
        // ends for good.
        if (GetComponent<ExitController> ().numberTarget != 0) {
            GameObject explode = Instantiate (prefabExplode, new Vector3 (transform.position.x, transform.position.y, 0), transform.rotation);
            explode.transform.parent = transform.parent.parent;
            StartCoroutine (DestroyFX (explode, 2f));
            // Started on this component, so the rotation coroutine runs only while this object
            // stays active.
            StartCoroutine (rotationController.GetComponent<RotationController> ().Rotation (sens));
            StartCoroutine (StartRotation ());
        }
    }

    IEnumerator DestroyFX(GameObject fx, float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(fx);
    }
}
