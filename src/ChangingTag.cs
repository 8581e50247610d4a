using System.Collections.Generic;
using UnityEngine;

public class ChangingTag : MonoBehaviour {

    /// <summary>
    /// Inspector-assigned object whose tag becomes "Zone_Exit" when the "changeTag2" switch reads
    /// true.
    /// </summary>
    public GameObject _cible;

    // Use this for initialization
    void Start () {
        // Drops any "changeTag" entry left from before this object started, so a stale value can't
        // retag on the first frame.
        if (SwitchController.interrupteurs.ContainsKey("changeTag"))
        {
            SwitchController.interrupteurs.Remove("changeTag");
        }
    }
	
	// Update is called once per frame
	void Update () {
		// Checks the key first because indexing a missing dictionary key throws.
		if (SwitchController.interrupteurs.ContainsKey("changeTag") && SwitchController.interrupteurs["changeTag"])
        {
            GameObject.Find("vridniX").tag = "Player";
            // Sets the switch back to false so the retag isn't repeated every frame.
            SwitchController.TurnSwitch("changeTag", false);
        }
        
        if (SwitchController.interrupteurs.ContainsKey("changeTag2") && SwitchController.interrupteurs["changeTag2"])
        {
            _cible.tag = "Zone_Exit";
            SwitchController.TurnSwitch("changeTag2", false);
        }
    }
}
