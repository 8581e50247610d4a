/*
 * Plays a random lance pattern over and over. Each round waits 3 seconds, raises the fake lances
 * of the chosen pattern and waits 1 more second. It then swaps each fake for a real lance launched
 * at the pattern's speed. LaunchPattern restarts itself, so a new round begins every 4 seconds
 * while this component runs.
 */
using UnityEngine;
using System.Collections;

public class BigLanceNaqqController : MonoBehaviour
{

    public GameObject[] _sourcesTir;
    public Pattern[] _patterns;

    GameObject lance_prefab;
    GameObject lance_clone;

    int valueRandom;

    void Awake()
    {
        lance_prefab = Resources.Load("Prefabs/Foes/BigLanceNaqq") as GameObject;
    }

    // Use this for initialization
    void Start()
    {
        lance_clone = new GameObject();

        StartCoroutine(LaunchPattern());
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Each spawned lance takes the fake's position, rotation and parent, and the fake's HideLance
    /// coroutine runs on this controller.
    /// </summary>
    void GoPattern(int value)
    {
        foreach (GameObject myObject in _patterns[value]._myArray)
        {
            lance_clone = Instantiate(lance_prefab, myObject.transform.position, myObject.transform.rotation);          
            lance_clone.transform.parent = myObject.transform.parent;
            StartCoroutine(myObject.GetComponent<FakeLanceNaqq>().HideLance());
            lance_clone.GetComponent<BigLanceNaqq>().LaunchLance(_patterns[value]._speed);
        }
    }

    IEnumerator LaunchPattern()
    {
        // The int overload of Range excludes the upper bound, so every pattern index can be
        // picked; _patterns must not be empty, since Range(0, 0) gives 0.
        valueRandom = Random.Range(0, _patterns.Length);
        yield return new WaitForSeconds(3f);
        foreach (GameObject myObject in _patterns[valueRandom]._myArray)
        {
            myObject.GetComponent<FakeLanceNaqq>().ShowLance();
        }
        yield return new WaitForSeconds(1f);
        GoPattern(valueRandom);

        StartCoroutine(LaunchPattern());
    }

    [System.Serializable]
    public class Pattern
    {
        public GameObject[] _myArray;
        public float _speed;
    }
}
