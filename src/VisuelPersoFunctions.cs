/*
 * Handlers called by Animation Events on a character's visual child. They relay sounds, mouth,
 * dialog and cutscene steps to whichever character script the parent has, and set parameters on
 * this object's own Animator. Most relays check for each script in turn, so a parent with several
 * of them notifies each one.
 */
using UnityEngine;

public class VisuelPersoFunctions : MonoBehaviour {

	//Dès que l'animation arrive sur un son, elle appelle cette méthode depuis l'AnimationEvent
	public void playSound(string value)
    {
        SoundScript.instance.PlaySound(value, -1, 0);
    }

    public void stopSound (string value)
    {
        SoundScript.instance.StopSound(value, 0);
    }

	public void setBouche(int value)
	{
		// The parent may carry CharacterControllerScript, CharacterSecondScript or NaqqScript.
		// Each one present receives the mouth value, and if none is present nothing happens.
		if(transform.parent.GetComponent<CharacterControllerScript>() != null) {
			transform.parent.GetComponent<CharacterControllerScript>().setBouche(value);
		}
		if(transform.parent.GetComponent<CharacterSecondScript>() != null) {
			transform.parent.GetComponent<CharacterSecondScript>().setBouche(value);
		}
        if (transform.parent.GetComponent<NaqqScript>() != null) {
            transform.parent.GetComponent<NaqqScript>().setBouche(value);
        }
	}

	public void DialogueDos(int value)
	{
		// Only the two character scripts handle DialogueDos; NaqqScript is not checked here.
		if(transform.parent.GetComponent<CharacterControllerScript>() != null) {
			transform.parent.GetComponent<CharacterControllerScript>().DialogueDos(value);
		}
		if(transform.parent.GetComponent<CharacterSecondScript>() != null) {
			transform.parent.GetComponent<CharacterSecondScript>().DialogueDos(value);
		}
	}

	public void NextAction(int numCutscene)
	{
		// Lets an animation advance cutscene numCutscene through the parent's character script.
		if(transform.parent.GetComponent<CharacterControllerScript>() != null) {
			transform.parent.GetComponent<CharacterControllerScript>().NextAction(numCutscene);
		}
		if(transform.parent.GetComponent<CharacterSecondScript>() != null) {
			transform.parent.GetComponent<CharacterSecondScript>().NextAction(numCutscene);
		}
	}

    public void SetExpression(int value)
    {
        // Parents with LaunchAnimTrog handle the expression themselves; otherwise the value goes
        // to this Animator's Expression integer.
        if(transform.parent.GetComponent<LaunchAnimTrog>() != null) {
            transform.parent.GetComponent<LaunchAnimTrog>().ChangeExpression(value);
        }
        else {
            GetComponent<Animator>().SetInteger("Expression", value);
        }
    }

    public void OnTheRun(int value)
    {
        // Index 1 of GetComponentsInChildren is the parent's first child, since index 0 is the
        // parent itself. The integer is stored as the Speed float.
        transform.parent.GetComponentsInChildren<Transform>()[1].gameObject.GetComponent<Animator>().SetFloat("Speed", value);
    }

    public void SetRebond(int value) {
        // Any non-zero value, not only 1, sets Rebond true; SetAttack and SetEating follow the
        // same rule.
        if(value == 0) {
            gameObject.GetComponent<Animator>().SetBool("Rebond", false);
        }
        else {
            gameObject.GetComponent<Animator>().SetBool("Rebond", true);
        }
    }

    public void SetAttack(int value) {
        if(value == 0) {
            gameObject.GetComponent<Animator>().SetBool("Attack", false);
        }
        else {
            gameObject.GetComponent<Animator>().SetBool("Attack", true);
        }
    }

    public void HideOeil(int value) {
        if(value == 0) {
            // Index 2 is the second transform under the parent in depth-first order, which may be
            // a child of the first child rather than a sibling.
            transform.parent.GetComponentsInChildren<Transform>()[2].GetComponent<SpriteRenderer>().enabled = false;
        }
        else {
            transform.parent.GetComponentsInChildren<Transform>()[2].GetComponent<SpriteRenderer>().enabled = true;
        }
    }

    public void SetAnimScenario(int value) {
        gameObject.GetComponent<Animator>().SetInteger("NumAnimScenario", value);
    }

    public void StopTalking()
    {
        gameObject.GetComponent<Animator>().SetInteger("Expression", 0);
    }

    public void StopSpawning() {
        transform.parent.GetComponent<GammaScript>().anim.SetBool("Spawning", false);
    }

    public void ResetAnim(int value) {
        gameObject.GetComponent<Animator>().SetInteger("NumAnim", value);
    }

    public void TrogogluxDead() {
        GetComponent<SpriteRenderer>().enabled = false;
    }

    public void playSoundNaqq(string value) {
        // Naqq sounds play only while this renderer is visible to some camera; stopping them does
        // not check visibility.
        if(GetComponent<Renderer>().isVisible) {
            transform.parent.GetComponent<NaqqScript>().playSound(value);
        }
    }
    public void stopSoundNaqq(string value) {
        transform.parent.GetComponent<NaqqScript>().stopSound(value);
    }

    public void SetEating(int value) {
        if(value == 0) {
            GetComponent<Animator>().SetBool("Eating", false);
        }
        else {
            GetComponent<Animator>().SetBool("Eating", true);
        }
    }
}
