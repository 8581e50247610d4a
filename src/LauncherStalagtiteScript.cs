using UnityEngine;

/// <summary>
/// World-4 stalactite launcher: fires a missile in its direction (MissileStalagtiteScript's codes);
/// the direction steps on with each level turn, as the missiles' do.
/// </summary>
public class LauncherStalagtiteScript : MonoBehaviour
{
	public GameObject _missile;
	public int sens = 1;

	//Le sens des missiles suit la rotation : un cran par tour, 4 revient à 1
	public void Rotation()
	{
		sens = sens == 4 ? 1 : sens + 1;
	}

	//Tire un missile maintenant si launch est vrai
	public void SpawnMissile(bool launch)
	{
		if(!launch)
		{
			return;
		}
		GameObject missile = Instantiate(_missile, transform.position, new Quaternion());
		// Kept with the other missiles so the level turns update it.
		if(Bibliotheque.bibliotheque.ContainsKey("missiles") && Bibliotheque.bibliotheque["missiles"] != null)
		{
			missile.transform.parent = Bibliotheque.bibliotheque["missiles"].transform;
		}
		missile.GetComponent<MissileStalagtiteScript>().SetSpeed(sens);
	}
}
