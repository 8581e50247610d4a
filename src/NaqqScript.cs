using System.Collections;
using UnityEngine;

/// <summary>
/// Spear thrower of the flashback levels (tag "Naqq"). GroupLance makes it throw; the flying hero
/// kills it, which counts down the targets of the exit that waits for them.
/// </summary>
public class NaqqScript : MonoBehaviour
{
	private GameObject _lance;
	private SoundScript soundScript;
	private Animator anim;
	private bool isEnded;

	void Start()
	{
		soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();
		// The last Transform is the visual with the Animator ("PrepareLaunch").
		anim = GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>();
		_lance = Resources.Load("Prefabs/Foes/LanceFleur") as GameObject;
	}

	public bool getIsEnded()
	{
		return isEnded;
	}

	/// <summary>
	/// Throws one spear at the aim cible (relative to the Naqq), as the patrol guard does; the
	/// spear spins the other way when the Naqq faces right.
	/// </summary>
	public void LaunchLance(Vector2 cible, float angle, float forcelancer, int rotationlancer, GameObject parent)
	{
		if(transform.localScale.x > 0)
		{
			rotationlancer = -rotationlancer;
		}
		anim.SetBool("PrepareLaunch", false);

		// Spawned 0.5 above the Naqq and 5 further on z.
		GameObject lanceClone = Instantiate(_lance, new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z + 5), transform.rotation);
		lanceClone.transform.localScale = new Vector3(1f, 1, 1);
		RotateImage(cible, lanceClone, angle);
		lanceClone.GetComponent<Rigidbody2D>().gravityScale = 1;
		lanceClone.GetComponent<Rigidbody2D>().AddForce(CalcDirection(cible) * forcelancer);
		lanceClone.GetComponent<Rigidbody2D>().AddTorque(rotationlancer);
	}

	//Le plus grand des deux axes de la visée vaut 1, ex. (4,-2) devient (1,-0.5)
	private Vector2 CalcDirection(Vector2 cible)
	{
		if(Mathf.Abs(cible.x) > Mathf.Abs(cible.y))
		{
			return new Vector2(cible.x / Mathf.Abs(cible.x), cible.y / Mathf.Abs(cible.x));
		}
		return new Vector2(cible.x / Mathf.Abs(cible.y), cible.y / Mathf.Abs(cible.y));
	}

	//Tourne la lance dans le sens de la visée, angle compté depuis la verticale
	private void RotateImage(Vector2 velocity, GameObject lanceClone, float angle)
	{
		lanceClone.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		if(velocity.x < 0 && velocity.y >= 0) { lanceClone.transform.Rotate(new Vector3(0, 0, 90 + angle)); }
		if(velocity.x >= 0 && velocity.y >= 0) { lanceClone.transform.Rotate(new Vector3(0, 0, 90 - angle)); }
		if(velocity.x < 0 && velocity.y < 0) { lanceClone.transform.Rotate(new Vector3(0, 0, -90 - angle)); }
		if(velocity.x >= 0 && velocity.y < 0) { lanceClone.transform.Rotate(new Vector3(0, 0, -90 + angle)); }
	}

	//Le héros volant tue le Naqq : une cible de moins pour la sortie qui les attend
	public IEnumerator DestroyNaqq()
	{
		if(!isEnded)
		{
			isEnded = true;
			foreach(Collider2D col in GetComponents<Collider2D>())
			{
				col.enabled = false;
			}
			foreach(GameObject exit in GameObject.FindGameObjectsWithTag("Zone_Exit"))
			{
				if(exit.GetComponent<ExitController>() != null && exit.GetComponent<ExitController>().numberTarget > 0)
				{
					exit.GetComponent<ExitController>().DecreaseTarget();
				}
			}
			yield return new WaitForSeconds(0.5f);
			Destroy(gameObject);
		}
	}

	//Bouche ouverte (1) ou fermée : l'Animator du premier enfant, comme celui du héros
	public void setBouche(int value)
	{
		GetComponentsInChildren<Transform>()[1].GetComponent<Animator>().SetBool("IsDialog", value == 1);
	}

	public void playSound(string value)
	{
		soundScript.PlaySound(value, -1, 0);
	}

	public void stopSound(string value)
	{
		soundScript.StopSound(value, 0);
	}
}
