/*
 * Halts characters and enemies entering the trigger, and can turn them around or send them back
 * the other way. Entry first checks _cible. It stops the player through CharacterControllerScript,
 * or through CharacterSecondScript during a flashback, and sends tagged enemies to Stop, which
 * dispatches by tag. Stay repeats the player stop at most once over this component's life. Exit
 * frees the player, and restart coroutines resume enemies in the reverse direction.
 */
using UnityEngine;
using System.Collections;

public class TriggerStopScript : MonoBehaviour 
{
	/// <summary>
	/// When set, only this object is handled; null lets any collider through.
	/// </summary>
	public GameObject _cible;
	/// <summary>
	/// After an enemy Stop the whole trigger object is destroyed; the player path never destroys
	/// it.
	/// </summary>
	public bool _oneshot;
	/// <summary>
	/// Hoop, Cythotek and Rouxbot stopped without _flip set off the opposite way after a delay.
	/// </summary>
	public bool _restart;
	/// <summary>
	/// When true, leaving the trigger does not release the player.
	/// </summary>
	public bool _options;
	/// <summary>
	/// Enemies turn instead of stopping, while the player and Babidabouwi are stopped and also
	/// turned.
	/// </summary>
	public bool _flip;
	/// <summary>
	/// On exit the player is no longer immobile but controlOK stays false.
	/// </summary>
	public bool _block;

	/// <summary>
	/// Set after the first stay-stop and never cleared.
	/// </summary>
	private bool _activated;
	public bool _babidabouwi;
	void OnTriggerEnter2D(Collider2D other) 
	{
		if (_cible==null ||_cible==other.gameObject)
		{
			// Vilbel takes the player path, so it needs the same controller components.
			if (other.tag=="Player" || other.name=="Vilbel")
			{
				if (other.isTrigger)
				{
					if (!Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>().flashback)
					{
						// A backdashing player passes through untouched.
						if (!other.GetComponent<CharacterControllerScript>().GetBackdash())
						{StopChara(other);}
					}
					else
					{
						// In a flashback the player is stopped through CharacterSecondScript,
						// which also gets setIsGone(false).
						other.GetComponent<CharacterSecondScript>().SetImmobile(true);
						other.GetComponent<CharacterSecondScript>().controlOK=false;
						other.GetComponent<CharacterSecondScript>().StopRun();
						other.GetComponent<CharacterSecondScript>().setIsGone(false);

					}
				}
			}
			// Unless _flip is set, clears Depart on the Animator of the last transform under the
			// collider's parent, for any tag not excluded here.
			if (!_flip && other.tag!="Player" && other.tag!="Moving"&& other.tag!="Grille" && other.tag!="Walls" && other.tag!="Untagged"  && other.tag!="Caisse"){other.transform.parent.gameObject.GetComponentsInChildren<Transform>()[other.transform.parent.gameObject.GetComponentsInChildren<Transform>().Length-1].GetComponent<Animator>().SetBool("Depart",false);}
			if (other.tag=="Hoop" || other.tag=="Rouxbot" || other.tag=="Megamolon"|| other.tag=="Cythotek" || other.tag=="Babidabouwi" || other.name=="Brain")
			{
				Stop(other);
			}
		}
	}

	void OnTriggerStay2D(Collider2D other) 
	{
		// && binds tighter than ||, so _babidabouwi only blocks stay handling when _cible is set.
		if (_cible==null ||_cible==other.gameObject && !_babidabouwi )
		{
			if (other.tag=="Player")
			{
				if (other.isTrigger)
				{
					if (!Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>().flashback)
					{
						if (!other.GetComponent<CharacterControllerScript>().GetBackdash())
						{
							if (!_activated)
							{
								StopChara(other);
								_activated=true;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// An attached character first gets CeilJump(false). It is then made immobile, loses control
	/// and stops running, and Flip comes last.
	/// </summary>
	void StopChara(Collider2D other){
		if (other.name=="Vilbel"){other.GetComponent<CharacterControllerScript>().anim.SetBool("Depart",false);}
		if (other.GetComponent<CharacterControllerScript>().GetIsAttach())
		{other.GetComponent<CharacterControllerScript>().CeilJump(false);}
		other.GetComponent<CharacterControllerScript>().SetImmobile(true);
		other.GetComponent<CharacterControllerScript>().controlOK=false;
		other.GetComponent<CharacterControllerScript>().StopRun();
		if (_flip){other.GetComponent<CharacterControllerScript>().Flip();}
	}
	void Stop(Collider2D other)
	{
		if (other.tag=="Hoop")
		{
			if (_flip){other.transform.parent.GetComponent<HoopScript>().Flip(false);}
			else
			{
				// Direction and speed are read before setImmobile, and these are the values the
				// restart receives.
				int _sens=other.transform.parent.gameObject.GetComponent<HoopScript>().sens;
				float _maxSpeed=other.transform.parent.gameObject.GetComponent<HoopScript>().maxSpeed;
				other.transform.parent.gameObject.GetComponent<HoopScript>().setImmobile(true);
				if (_restart)
				{StartCoroutine(RestartHoop(other.transform.parent.gameObject,_sens,_maxSpeed));}
			}
		}
		if (other.tag=="Megamolon")
		{
			if (_flip){other.transform.parent.GetComponent<MegamolonScript>().Flip(false);}
			else
			{
				other.transform.parent.gameObject.GetComponent<MegamolonScript>().setImmobile(true);
			}
		}
		if (other.tag=="Cythotek")
		{
			if (_flip){other.transform.parent.GetComponent<GardeMobile>().Flip(false);}
			else
			{
				int _sens=other.transform.parent.gameObject.GetComponent<GardeMobile>().sens;
				float _maxSpeed=other.transform.parent.gameObject.GetComponent<GardeMobile>().maxSpeed;
				other.transform.parent.gameObject.GetComponent<GardeMobile>().setImmobile(true);
				if (_restart)
				{StartCoroutine(RestartCythotek(other.transform.parent.gameObject,_sens,_maxSpeed));}
			}
		}
		if (other.tag=="Babidabouwi")
		{
			other.GetComponent<BabidabouwiScript>().setImmobile(true);
			other.GetComponent<BabidabouwiScript>().StopRun();
			// Depart is cleared on the Animator of the last child transform.
			other.GetComponentsInChildren<Transform>()[other.GetComponentsInChildren<Transform>().Length-1].GetComponent<Animator>().SetBool("Depart",false);
			if (_flip){other.GetComponent<BabidabouwiScript>().Flip(false);}
			
		}
		if (other.tag=="Rouxbot")
		{
			if (_flip){other.transform.parent.GetComponent<RouxbotScript>().Flip(false);}
			else
			{
				int _sens=other.transform.parent.gameObject.GetComponent<RouxbotScript>().sens;
				float _maxSpeed=other.transform.parent.gameObject.GetComponent<RouxbotScript>().maxSpeed;
				other.transform.parent.gameObject.GetComponent<RouxbotScript>().setImmobile(true);
				if (_restart)
				{StartCoroutine(RestartRouxbot(other.transform.parent.gameObject,_sens,_maxSpeed));}
			}
		}
		if (other.name=="Brain")
		{
			// The Brain is only stopped from moving; it is never flipped or restarted.
			other.GetComponent<BossBrain>()._moveOK=false;
		}
		// Destroys the whole GameObject, which stops this component's coroutines, so a restart
		// started above never resumes.
		if (_oneshot)
		{Destroy(gameObject);}
	}

	void OnTriggerExit2D(Collider2D other) 
	{
		// With _options the player stays frozen. Enemies are never released here, only by the
		// restart coroutines.
		if (other.tag=="Player" && !_options)
		{
			if (!Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>().flashback)
			{
				other.GetComponent<CharacterControllerScript>().SetImmobile(false);
				if (!_block){other.GetComponent<CharacterControllerScript>().controlOK=true;}

			}
			else
			{
				other.GetComponent<CharacterSecondScript>().SetImmobile(false);
				if (!_block){other.GetComponent<CharacterSecondScript>().controlOK=true;}
			}
		}
	}

	/// <summary>
	/// After 0.5 s, if the hoop is still immobile, it moves in direction -sens at the saved speed.
	/// After 0.05 s more it flips when its x scale still faces the old way: sens 1 gives -1, and a
	/// scale of 1 calls Flip(true).
	/// </summary>
	IEnumerator RestartHoop(GameObject cible,int sens,float speed)
	{
		yield return new WaitForSeconds(0.5f);
		if (cible.GetComponent<HoopScript>().getImmobile())
		{
			cible.GetComponent<HoopScript>().setImmobile(false);
			cible.GetComponent<HoopScript>().anim.SetBool("Depart",true);
			cible.GetComponent<HoopScript>().Move(-sens,speed);
		}
		yield return new WaitForSeconds(0.05f);
		if (((-sens==-1 && cible.transform.localScale.x==1f)||-sens==1 && cible.transform.localScale.x==-1f))
		{cible.GetComponent<HoopScript>().Flip(true);}
	}

	/// <summary>
	/// Same sequence and timings as RestartHoop, applied to RouxbotScript.
	/// </summary>
	IEnumerator RestartRouxbot(GameObject cible,int sens,float speed)
	{
		yield return new WaitForSeconds(0.5f);
		if (cible.GetComponent<RouxbotScript>().getImmobile())
		{
			cible.GetComponent<RouxbotScript>().setImmobile(false);
			cible.GetComponent<RouxbotScript>().anim.SetBool("Depart",true);
			cible.GetComponent<RouxbotScript>().Move(-sens,speed);
		}
		yield return new WaitForSeconds(0.05f);
		if (((-sens==-1 && cible.transform.localScale.x==1f)||-sens==1 && cible.transform.localScale.x==-1f))
		{cible.GetComponent<RouxbotScript>().Flip(true);}
	}

	/// <summary>
	/// Waits 1 s, and if the guard is shooting it starts a fresh copy that waits again, so the
	/// restart is put off until shooting ends.
	/// </summary>
	IEnumerator RestartCythotek(GameObject cible,int sens,float speed)
	{
		yield return new WaitForSeconds(1f);
		if (!cible.GetComponent<GardeMobile>().GetIsShooting())
		{
			if (cible.GetComponent<GardeMobile>().getImmobile())
			{
				cible.GetComponent<GardeMobile>().setImmobile(false);
				cible.GetComponent<GardeMobile>().anim.SetBool("Depart",true);
				cible.GetComponent<GardeMobile>().Move(-sens,speed);
			}
			yield return new WaitForSeconds(0.05f);
			if (((-sens==-1 && cible.transform.localScale.x==1f)||-sens==1 && cible.transform.localScale.x==-1f))
			{cible.GetComponent<GardeMobile>().Flip(true);}
		}
		else{StartCoroutine(RestartCythotek(cible,sens,speed));}
	}
}
