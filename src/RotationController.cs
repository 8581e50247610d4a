using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/**
 * @file RotationController.cs
 * @date 09/09/2017
 * @brief Rotate the map (programmation rotation)
 */

/*
 - 0 : grounded
 - 1 : left wall
 - 2 : ceiling 
 - 3 : right wall
*/

public class RotationController : MonoBehaviour
{

	//Objets literaux
	private GameObject level; /*!< the level */
	private GameObject character; /*!< the main character */
	private GameObject gameController; /*!< the gameController*/
	private GameObject enemy1; /*!< the first enemy */
	private GameObject enemy2; /*!< the second enemy */
	private GameObject worldEnemy; /*!< the enemy belonging to the current map */
	private GameObject tracker; /*!< the tracker */
	private GameObject decors; /*!< decors */
	private GameObject fissures; /*!< fissures */
	private GameObject traversable; /*!< traversable grids */
	private GameObject missiles; /*!< missiles of Trogon (Babidabouwis) */
	private GameObject missilesTrog; /*!< projectiles of Trogogluxes */
	private GameObject missilesLaunchers; /*!< missiles launchers of Trogon (Bababidouwis) */
	private GameObject trogogluxes; /*!< trogogluxes of Trogon */ 
	private GameObject doppelgangers; /*!< doppelgangers of Trogon */ 
	private GameObject babidabouwis; /*!< Babidabouwis */
	private GameObject megamolons; /*!< Megamolons */
	private GameObject hoops; /*!< Hoops */
	private GameObject spawners; /*!< spawners of pics (Rouxbots) */ 
	private GameObject[] grilles;  /*!< grilles of door activator */
	private GameObject[] caisses;  /*!< caisses of door activator */
	private GameObject[] bumpers;  /*!< bumpers */
	private GameObject movings; /*!< moving platforms */
	private GameObject decorVille; /*!< surface */


	//Scripts literaux 
	private CharacterControllerScript charaScript; /*!< the script of main character */
	private CharacterSecondScript secondScript; /*!< the script of second character */
	private GameController gameControllerScript; /*!< the script of gameController */
	private SoundScript soundScript; /*!< the sound script */
	private Enemy2Script enemy2Script; /*!< the script of second enemy */
	private Enemy1Script enemy1Script; /*!< the script of first enemy */
	private TrackerScript trackerScript; /*!< the script of tracker */
	private ScoreScript scoreScript; /*!< the score script */
	private TraversableScript traversableScript; /*!< the scripts of traversable grids */
	private Spawner scriptSpawn; /*!< the script of spawners (Rouxbots) */ 
	private CatapulteScript bumpersScript; /*!< the script of bumpers */ 

	
	//Variable de rotation
	private bool rotate = false; /*!< @brief Is currently rotating ?*/
	private Quaternion nextRotation; /*!< the next rotation*/
	private Vector3[] tabZoneRotation; /*!< list of rotation zones */

	//Variables de mémoire
	private Vector2 characterVelocity; /*!< velocity of character */
	private float angInter1; /*!< save of angle for the step n */ 
	private float angInter2; /*!< save of angle for the step n+1*/

	//Chronos
	private float _timeLerp; /*!< @brief chrono to determine the end of a rotation if it's not at a power of 2*/
	private bool _isLerping;  /*!< @brief Rotate the map at each Update */
	
	//Bool
    private bool cameraOK; /*!< @brief Has the camera ended a 90 degre rotation? */
   	private bool powerjump; /*!< @brief PowerJump (force of rotation added to the velocity of character)*/
	

    //Conteneurs
    private ArrayList rotationBalls; /*!< @brief list of yellow balls */

	//Objets de Rotation	
	public GameObject prefabCaillou; /*!< the prefab rock */
	public GameObject prefabExplode; /*!< the prefab explosion */
	private GameObject instanceCaillou; /*!< the rock */
	

	//Valeurs de Rotation 
	private Quaternion startRotationLevel; /*!< the rotation of the level at the beginning of rotation */
	private Quaternion startRotationCamera; /*!< the rotation of the camera at the beginning of rotation */ 
	private Quaternion startRotationChara; /*!< the rotation of the character at the beginning of rotation */ 
	private double verSizeCamera; /*!< the vertical camera size */ 
	private	double horSizeCamera; /*!< the horizontal camera size */ 
	private int _tempState; /*!< @brief temporary rotation state*/
	private float waitRotate = 0.006f; /*!< @brief waiting time between 2 movements */
	private int rotationState; /*!< @brief Current state*/
	private int _sens; /*!< Sens de la rotation */
	private GameObject[] _lances; /*!< the spears (from missiles launchers) in Trogon's world */
	private Vector2[] _speedLanceTemp; /*!< the velocity of spears */
	public GameObject _fakeRotation; /*!< the rotation zone at the current state */


    /**
    * @brief Start is called when instantiate the object before the first frame update
    */
	void Start () 
	{
		//Ranger les boules jaunes pour la SpawnBallZone 
		rotationBalls = new ArrayList();

		//Initialisation des variables literales
		character = Bibliotheque.bibliotheque["character"];
		level = Bibliotheque.bibliotheque["level"];
      	gameController = Bibliotheque.bibliotheque["gameController"];

        decorVille = GameObject.Find("Test");
		rotate = false;
        cameraOK = true;
        angInter1 = 0;

        gameControllerScript = gameController.GetComponent<GameController>();
        soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();
        
        if(!gameControllerScript.flashback)
        {
			charaScript = character.GetComponent<CharacterControllerScript>();
        }
        else
        {
        	secondScript = character.GetComponent<CharacterSecondScript>();
        }
        

        //Initialisation conditionelle
        if(Bibliotheque.bibliotheque.ContainsKey("traversable"))
        {
        	traversable = Bibliotheque.bibliotheque["traversable"];
        }

		if(Bibliotheque.bibliothequeTab.ContainsKey("bumpers"))
        {
        	bumpers = Bibliotheque.bibliothequeTab["bumpers"];
        }

		if(Bibliotheque.bibliotheque.ContainsKey("decors")) 
        {
        	decors = Bibliotheque.bibliotheque["decors"];
        }

        if(Bibliotheque.bibliotheque.ContainsKey("fissures"))
        {
        	fissures = Bibliotheque.bibliotheque["fissures"];
        }

        grilles = GameObject.FindGameObjectsWithTag("Grille");
        	
		switch(gameControllerScript.numMonde)
		{
			case 1 :
				worldEnemy = Bibliotheque.bibliotheque["hoops"];
				break;
			case 2 :
				if(Bibliotheque.bibliotheque["movings"] != null)
				{
					movings = Bibliotheque.bibliotheque["movings"];
				}
				worldEnemy = Bibliotheque.bibliotheque["megamolons"];
				break;
			case 3 :
				worldEnemy = Bibliotheque.bibliotheque["cythoteks"];
				if (Bibliotheque.bibliotheque["enemy2"] != null)
				{
					enemy2 = Bibliotheque.bibliotheque["enemy2"];
				}
				break;
			case 4 :
				if(!gameControllerScript.flashback)
				{
					if(Bibliotheque.bibliotheque.ContainsKey("missiles"))
				    {
						missiles = Bibliotheque.bibliotheque["missiles"];
					}

					if(Bibliotheque.bibliotheque.ContainsKey("missileLaunchers"))
					{
						missilesLaunchers = Bibliotheque.bibliotheque["missileLaunchers"];
					}
					worldEnemy = Bibliotheque.bibliotheque["babidabouwis"];
				}
				break;
			case 5 :
				if(Bibliotheque.bibliotheque["projectiles"] != null)
				{
					missiles = Bibliotheque.bibliotheque["projectiles"];
				}

				if(Bibliotheque.bibliotheque["spawners"])
				{
					spawners = Bibliotheque.bibliotheque["spawners"];
				}

				worldEnemy = Bibliotheque.bibliotheque["rouxbots"];
				break;
			case 6 :
				movings = Bibliotheque.bibliotheque["movings"];
				break;
		}
		
		if(GameObject.Find("Trogogluxes") != null)
		{
			trogogluxes = GameObject.Find("Trogogluxes");
			if(Bibliotheque.bibliotheque.ContainsKey("projectiles"))
            {
				missilesTrog = Bibliotheque.bibliotheque["projectiles"];
			}
		}

		if(GameObject.Find("Doppelgangers") != null)
		{
			doppelgangers = GameObject.Find("Doppelgangers");
		}

		if(GameObject.FindGameObjectsWithTag("Caisse").Length != 0)
        {
        	caisses = GameObject.FindGameObjectsWithTag("Caisse");
        }

        //Info caméra
		verSizeCamera = Camera.main.orthographicSize * 2.0;
		// Horizontal extent from the vertical size and the screen aspect; used to place the rock
		// effect off to the left of the view.
		horSizeCamera = verSizeCamera * Screen.width / Screen.height;
		
        foreach(Transform child in GameObject.Find("Rotations").transform)
		{
			rotationBalls.Add(child.gameObject);

			// Only the yellow balls of the current orientation are shown; rotationState starts at
			// 0 unless SetRotationState ran first.
			if(child.GetComponent<RotationBall>().rotation == rotationState)
				child.gameObject.SetActive(true);
			else
				child.gameObject.SetActive(false);
		}		
	}


    /**
    * @brief Update is called once per frame
    */
    void Update()
    {
        //Powerjump
        if(powerjump)
        {
			if(characterVelocity.y > 0)
            {
                character.GetComponent<Rigidbody2D>().velocity = new Vector2(characterVelocity.x, characterVelocity.y);
            }
            else
            {
                character.GetComponent<Rigidbody2D>().velocity = new Vector2(characterVelocity.x, character.GetComponent<Rigidbody2D>().velocity.y);
            }
        }

		// While the turn is animated the player's velocity and spin are zeroed every frame so
		// physics does not fight the scripted rotation.
		if(_isLerping && !GameController.end)
		{
			character.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
			character.GetComponent<Rigidbody2D>().angularVelocity = 0;
			if(doppelgangers != null && doppelgangers.transform.childCount != 0)
            {
				foreach(Transform child in doppelgangers.transform)
				{
					if(!gameControllerScript.getEchap())
					{
						child.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
						child.GetComponent<Rigidbody2D>().angularVelocity = 0;
					}
				}
			}
		}
    }


	/**
    * @brief FixedUpdate is called every physics step  
    */
	void FixedUpdate () 
	{
		//Rotation de la caméra et les ennemis autour de level
		if(_isLerping)
		{
			if(!GameController.end)
			{
				character.GetComponent<Rigidbody2D>().gravityScale = 0;
			}
			this.LerpThis();		
			if(_isLerping)
			{
				if(!gameControllerScript.flashback)
				{
					if(_sens < 0)
					{
						// angInter1 - angInter2 is the angle the level covered during this lerp
						// step, so the camera orbits the origin by the same step; the sign follows
						// the turn direction.
						Camera.main.transform.RotateAround(new Vector3(0, 0,0), Vector3.forward, angInter1 - angInter2);
					}
				    else
				    {
				        Camera.main.transform.RotateAround(new Vector3(0, 0,0), Vector3.forward, -(angInter1 - angInter2));
				    }
				}

				if(worldEnemy != null && worldEnemy.transform.childCount != 0)
	            {
					foreach (Transform child in worldEnemy.transform)
					{

						if(!gameControllerScript.getEchap())
						{
							if(_sens < 0)
							{
								child.transform.RotateAround(new Vector3(0, 0,0), Vector3.forward, angInter1 - angInter2);
							}
							else
							{
								child.transform.RotateAround(new Vector3(0, 0,0), Vector3.forward, -(angInter1 - angInter2));
							}

							if(gameControllerScript.numMonde == 1)
							{
								child.GetComponent<HoopScript>().setImmobile(true);
							}
							// A robot removing itself after exploding has no script left.
							if(gameControllerScript.numMonde == 5 && child.GetComponent<RouxbotScript>() != null)
							{
								child.GetComponent<RouxbotScript>().setImmobile(true);
							}
						}
						
					}
				}

				if(trogogluxes != null && trogogluxes.transform.childCount != 0)
	            {
					foreach (Transform child in trogogluxes.transform)
					{
						if(!gameControllerScript.getEchap())
						{
							if(_sens < 0)
							{
								child.transform.RotateAround(new Vector3(0, 0,0), Vector3.forward, angInter1 - angInter2);
							}
							else
							{
								child.transform.RotateAround(new Vector3(0, 0,0), Vector3.forward, -(angInter1 - angInter2));
							}
						}
					}
				}

				if(doppelgangers != null && doppelgangers.transform.childCount != 0)
	            {
					foreach (Transform child in doppelgangers.transform)
					{
						if(!gameControllerScript.getEchap())
						{
							if(_sens < 0)
							{
								child.transform.RotateAround(new Vector3(0, 0,0), Vector3.forward, angInter1 - angInter2);
							}
							else
							{
								child.transform.RotateAround(new Vector3(0, 0,0), Vector3.forward, -(angInter1 - angInter2));
							}
						}
					}
				}
			}
		}
		//End of rotation of camera and enemies
	
		else if (cameraOK)
        {
			//Stop correctly the camera
			if(!gameControllerScript.flashback)
			{
            	// Resets the camera once after a turn ends; cameraOK keeps this to a single
            	// physics step.
            	Camera.main.transform.rotation = new Quaternion();
            }
            cameraOK =  false;
        }
	}
    
    /**
    * @brief Coroutine of Rotation
    *
    * Fonction couroutine de la rotation
    *
    * @param int sens, -1 : anti-horaire, 1 : horaire, 2: demi-tour
    */
    public IEnumerator Rotation(int sens)
    {
        _sens = sens;
	    Camera.main.GetComponent<CameraShake>().Shake (Camera.main.gameObject, 0.004f, 0.3f, false, 0f, 0, false);
	    // Saved before control is removed so the powerjump in Update can give it back after the
	    // turn.
	    characterVelocity = character.GetComponent<Rigidbody2D>().velocity;
        if(!gameControllerScript.flashback)
        {
			charaScript.setIsGone(false);
			charaScript.setControlOK(false);
		}
		else
		{
			secondScript.setIsGone(false);
			secondScript.setControlOK(false);
		}

	    soundScript.PlaySound("rotation", -1);
	    
        rotate = true;
    	// Target angle is the current orientation minus the turn, in 90-degree steps, e.g. state 1
    	// with sens 1 gives -90 - 89.9 = -179.9 degrees. 89.9 rather than 90 is applied for every
    	// sens, so sens 2 aims at 179.8 degrees of turn; finRotation snaps the result to a
    	// multiple of 90 afterwards.
    	nextRotation = Quaternion.AngleAxis(-1 * 90 * rotationState - 89.9f * sens, Vector3.forward);
        _tempState = rotationState;

		_isLerping = true;
		// Start time for LerpThis; the turn is measured from here in Time.time.
		_timeLerp = Time.time;
		
		//Enregistrer le début de  la rotation
		if (!gameControllerScript.flashback)
		{
			// In flashback the level itself is not turned; _fakeRotation carries the orientation
			// and the camera is lerped to it instead.
			startRotationLevel = level.transform.rotation;
		}
		else
		{	
			startRotationLevel = _fakeRotation.transform.rotation;
		}
		
        
        startRotationCamera = Camera.main.transform.rotation;
        startRotationChara = character.transform.rotation;

		// Crate gravity is switched off here and restored in RotationUpdate.
		this.RotationBegin();

        //On indique que les ennemis sont en rotation
        Enemy2Script.rotation = true;
        MissileStalagtiteScript.rotation = true;
        GameController.rotationNow = true;
		//Fin de l'enregistrement de début

		if(gameControllerScript.numMonde == 3 && enemy2 != null && enemy2.transform.childCount != 0)
		{
			foreach(Transform child in enemy2.transform)
	        {
	        	Vector2 lastVel = child.GetComponent<Rigidbody2D>().velocity;
	        	enemy2Script = child.GetComponent<Enemy2Script>();

	        	child.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);

	            if(enemy2Script.state == 1 || enemy2Script.state == 3) //Etat de Vol
	            {
	                enemy2Script.Rotation(new Vector2(0,0));
	            }
	            else if(enemy2Script.state == 2 || enemy2Script.state == 4) //Catapulté dans le vide
	            {
	                enemy2Script.Rotation(new Vector2(0,0));
	            }
	            else if(enemy2Script.state == 5) //Catapulté par le joueur
	            {
	                enemy2Script.Rotation(lastVel);
	            }
	            else if(enemy2Script.state == 0) //Catapultage déclenché
	            {
	                enemy2Script.RotationCatapulte(lastVel, enemy2Script.GetSensCatapult());
	            }
	        }
		}
        

        if(gameControllerScript.numMonde == 4 && missiles != null && missiles.transform.childCount != 0)
        {
        	foreach(Transform child in missiles.transform)
            {
            	child.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
            	MissileStalagtiteScript stalaScript =  child.GetComponent<MissileStalagtiteScript>();
            	// Missile direction is cycled 1..4 by one each turn whatever sens is, e.g. 4 wraps
            	// to 1.
            	int value = stalaScript.GetSens() + 1;
            	if(value > 4)
				{
					 value = 1;
				}
            	stalaScript.SetSpeed(value);
            }
        }

        if(gameControllerScript.numMonde == 5 && missiles.transform.childCount != 0)
        {
        	foreach(Transform child in missiles.transform)
            {
            	child.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
            }
        }

        if(gameControllerScript.trogoglux)
        {
        	if(missilesTrog != null && missilesTrog.transform.childCount != 0)
        	{
     			foreach(Transform child in missilesTrog.transform)
            	{
            		if(!child.GetComponent<BouncingShots>().GetIsPlanted())
		    		{
						child.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
	           			child.GetComponent<BouncingShots>().ChangeState();
	           		}
	           	}
	       	}            
        }
        

		if(gameControllerScript.flashback)
		{
			// Spear velocities are saved index for index with _lances so finRotation can give them
			// back at half speed.
			_lances = GameObject.FindGameObjectsWithTag("Lance");
			
			_speedLanceTemp = new Vector2[_lances.Length];

			if(_lances != null && _lances.Length != 0)
			{
				for(int i = 0; i < _lances.Length; i++)
				{
					_speedLanceTemp[i] = _lances[i].GetComponent<Rigidbody2D>().velocity;
				}
			}
			
		}

        // RotationUpdate runs 0.3 s after the start, halfway through the 0.6 s lerp, so
        // rotationState, sprites, blocks and crate gravity change mid-turn while finRotation runs
        // later, at the end of the lerp.
        yield return new WaitForSeconds(0.3f);
        this.RotationUpdate();
    }

    
    private void LerpThis()
	{
		//Calcul de la lerp
		float timeSinceStarted = Time.time - _timeLerp;			 
		// The turn lasts 0.6 s of game time; percentageComplete passes 1 on the first step after
		// that, which ends the lerp below. Quaternion.Lerp clamps t, so a late step lands on the
		// target rather than past it.
		float percentageComplete = timeSinceStarted / 0.6f;

		//Calcul du temps de l'animation manuelle
		if(!gameControllerScript.flashback)
		{
			angInter1 = Quaternion.Angle(level.transform.rotation, nextRotation);
			level.transform.rotation = Quaternion.Lerp(startRotationLevel, nextRotation, percentageComplete);
		}
		else
		{
			angInter1 = Quaternion.Angle(_fakeRotation.transform.rotation, nextRotation);
			_fakeRotation.transform.rotation = Quaternion.Lerp(startRotationLevel, nextRotation, percentageComplete);
		}
	    

		if(!GameController.end && !gameControllerScript.flashback)
		{
			character.transform.rotation = Quaternion.Lerp(startRotationChara, Quaternion.AngleAxis(0, Vector3.forward), percentageComplete);
		}

	   	if(!gameControllerScript.flashback)
		{
			Camera.main.transform.rotation = Quaternion.Lerp(startRotationCamera, Quaternion.AngleAxis(0, Vector3.forward), percentageComplete);
		}
		else
		{
			Camera.main.transform.rotation = Quaternion.Lerp(startRotationLevel, nextRotation, percentageComplete);
		}  
		
		

		//Mise à jour de la rotation des trogogloux et des doppelgangers
		if(trogogluxes != null && trogogluxes.transform.childCount != 0)
        {
			foreach (Transform child in trogogluxes.transform)
			{
				child.transform.rotation = Quaternion.Lerp(startRotationCamera, Quaternion.AngleAxis(0, Vector3.forward), percentageComplete);
			}
		}

		if(doppelgangers != null && doppelgangers.transform.childCount != 0)
        {
			foreach (Transform child in doppelgangers.transform)
			{
				child.transform.rotation = Quaternion.Lerp(startRotationCamera, Quaternion.AngleAxis(0, Vector3.forward), percentageComplete);
			}
		}


		if(gameControllerScript.flashback && (_lances != null && _lances.Length != 0))
		{
			foreach(GameObject lance in _lances)
			{
				if(lance != null)
				{
					lance.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
				}
			}
		}

		//Fin de l'animation
		angInter2 = Quaternion.Angle(level.transform.rotation, nextRotation);
		// The player is only carried around the origin while the run is not over; in flashback the
		// second character is not moved, and the position follows the same per-step angle as the
		// camera and enemies.
		if((!gameControllerScript.flashback && !charaScript.getIsEnded()) || (gameControllerScript.flashback && !secondScript.getIsEnded()))
		{
			//Mise à jour de la position du character
	        if(!gameControllerScript.flashback)
	        {
				if(_sens < 0)
				{
					character.transform.RotateAround(new Vector3(0, 0, 0), Vector3.forward, angInter1 - angInter2);
					//On ne tourne pas le second character car il va avec le premier
				}
				else
				{
					character.transform.RotateAround(new Vector3(0, 0, 0), Vector3.forward, -(angInter1 - angInter2));
				}
			}
		}

		//Fin de la lerp
		if(percentageComplete >= 1.0f)
		{ 
			_isLerping = false;
			rotate = false;
            cameraOK = true;
            this.finRotation();
		}
	}

    private IEnumerator PowerJump()
    {
        yield return new WaitForSeconds(0.1f);
        powerjump = false;
    }

	//Change la taille des boules colorées
	private IEnumerator Scale()
	{
		int i = 1;
		
		//While grandi
		while( i < 20)
		{
			character.transform.localScale = new Vector3(character.transform.localScale.x * 1.1f, character.transform.localScale.y * 1.1f);
			
			yield return new WaitForSeconds(waitRotate);
			
			i++;
		}
	}

    /**
    * @brief RotationBegin
    *
    * Classe qui gère les affichages de début de rotation en temps réel , ex : fumée 
    */
	public void RotationBegin()
    {
        //Caillou 
		instanceCaillou = Instantiate(prefabCaillou, new Vector3(Camera.main.transform.position.x - (float)horSizeCamera /1.5f, Camera.main.transform.position.y - (float)verSizeCamera / 4.0f, 40), new Quaternion(55,90,90,40));
		instanceCaillou.transform.parent = level.transform;
    	// The rock is parented to the level so it turns with it, and is destroyed after 10 s.
    	StartCoroutine(this.DestroyFX(instanceCaillou, 10));
    	Physics2D.IgnoreLayerCollision(12, 12, false);
		
    	//Son de rotation mécanique
		int randBruit = UnityEngine.Random.Range(0,3);
		if(randBruit != 0)
		{
			SoundScript.instance.PlaySound(GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().numMonde + "_destruction" + randBruit, -1);
		}
        
		if(caisses != null)
		{
			foreach(GameObject caisse in caisses)
	        {
	        	caisse.GetComponent<Rigidbody2D>().gravityScale = 0;
	        }
		}
		
    }

	//Destroy the fx after the end of rotation
    private IEnumerator DestroyFX(GameObject fx, float time)
	{
        yield return new WaitForSeconds(time);
        Destroy(fx);
    }
	

	/**
    * @brief RotationUpdate
    *
    * Classe qui actualise la nouvelle position de base du joueur suite à la rotation 
    */
	public void RotationUpdate()
    {
        // rotationState stays within 0..3 (see the state list at the top): sens 2 adds two modulo
        // 4, -1 steps down with 0 wrapping to 3, and any other value steps up with 3 wrapping to
        // 0.
        if(_sens == 2)
        {
            if(rotationState < 2)
                rotationState += 2;
            else
                rotationState -= 2;
        }
		else if(_sens == -1)
		{
			if(rotationState == 0)
				rotationState = 3;
			else
				rotationState--;
		}
		else
		{
			if(rotationState == 3)
                rotationState = 0;
            else
                rotationState++;
		}

        if(decors != null)
		{	
			foreach(Transform child in decors.transform)
			{
				child.GetComponent<ImageRotationScript>().changeSprite(rotationState);
			}
		}

		// Fissure sprites are indexed one lower than the state, so they are only changed in the
		// three turned states, with state 0 left as it is.
		if(fissures != null && rotationState != 0)
        {
        	foreach(Transform child in fissures.transform)
            {
            	child.GetComponent<ImageRotationScript>().changeSprite(rotationState - 1);
            }
        }

		
		//On sauvegarde les nouvelles position des blocs qui sont en rotation
		foreach(GameObject blocs in Bibliotheque.bibliothequeTab["blocs"])
		{
			blocs.GetComponent<BlocScript>().changeBloc(_sens);
		}
		

        if(caisses != null)
    	{
    		foreach(GameObject caisse in caisses)
	        {
	        	caisse.GetComponent<Rigidbody2D>().gravityScale = 1;
	        }
    	}
    }


	/**
    * @brief finRotation
    *
    * Classe qui gère tous les changements après une rotation qu'on veut éviter lors des phases de rotation 
    */
    private void finRotation()
    {
    	if(!gameControllerScript.flashback)
        {
	        // Grids toggle between layers 23 and 22 only on quarter turns; a half turn leaves
	        // their traversable state unchanged.
	        if(_sens != 2)
	    	{
	    		if(grilles != null && grilles.Length != 0)
		        {
				    foreach(GameObject grille in grilles)
				    {
					    // The TraversableScript is taken from the last Transform in the grid's
					    // hierarchy, so that child must carry it.
					    traversableScript = grille.GetComponentsInChildren<Transform>()[grille.GetComponentsInChildren<Transform>().Length - 1].GetComponent<TraversableScript>();
					   	if(traversableScript.state == 0)
				   		{
				   			grille.gameObject.layer = 23;
				   			traversableScript.state = 1;
				   		}
					    else if(traversableScript.state == 1)
					    {
					    	grille.gameObject.layer = 22;
					    	traversableScript.state = 0;
					    }
				    } 
	            }
	        }
	    }

	    if(gameControllerScript.numMonde == 5 && spawners.transform.childCount != 0)
	    {
	    	foreach(Transform child in spawners.transform)
	    	{
	    		scriptSpawn =  child.GetComponent<Spawner>();
	    		scriptSpawn.ChangeState();
	    	}
	    }
        

        if(gameControllerScript.numMonde == 4 && missilesLaunchers != null && missilesLaunchers.transform.childCount != 0)
		{
			foreach(Transform child in missilesLaunchers.transform)
        	{
        		child.GetComponent<LauncherStalagtiteScript>().Rotation();
        	}
		}


        if(bumpers != null)
        {
	        foreach(GameObject bump in bumpers)
	        {
	        	if(bump.name != "catapult(Clone)")
	        	{
					bumpersScript = bump.GetComponent<CatapulteScript>();
					// Bumper state cycles 1..4 by one per turn regardless of direction or half
					// turns; objects named "catapult(Clone)" keep their state.
					if(bumpersScript.state == 4)
					{
						bumpersScript.state = 1;
					}
					else
					{
						bumpersScript.state += 1;
					}
				}
			}
		}
        
        if(gameControllerScript.numMonde == 2 || gameControllerScript.numMonde == 6)
        {
        	foreach(Transform child in movings.transform)
			{
				// Index 3 assumes each moving platform has at least four transforms in its
				// hierarchy, with the MovingPlatform on the fourth.
				child.GetComponentsInChildren<Transform>()[3].GetComponent<MovingPlatform>().setNewTarget(false);
			}
        }
        

        if(gameControllerScript.numMonde == 5 && missiles.transform.childCount != 0)
        {
        	foreach(Transform child in missiles.transform)
            {
            	child.GetComponent<Rigidbody2D>().velocity = child.GetComponent<ProjectileScript>().direction;
            }
        }
        
		
		if(gameControllerScript.flashback && (_lances != null && _lances.Length != 0))
		{
			for(int i = 0; i < _lances.Length; i++)
			{
				if(_lances[i] != null)
				{
					_lances[i].GetComponent<Rigidbody2D>().velocity = _speedLanceTemp[i] / 2;
				}
			}
		}
		
		// Snaps the lerp target to an exact quarter turn so the 89.9-degree steps do not drift
		// over several turns, e.g. 270.1 becomes -90 and 359.9 becomes 0 (eulerAngles.z lies in
		// 0 to 360).
		if(nextRotation.eulerAngles.z < 30 || nextRotation.eulerAngles.z > 330)
        {
            nextRotation.eulerAngles = new Vector3(0, 0, 0);
        }

        if(nextRotation.eulerAngles.z > 60 && nextRotation.eulerAngles.z < 120)
        {
            nextRotation.eulerAngles = new Vector3(0, 0, 90f); 
        }

        if(nextRotation.eulerAngles.z > 150 && nextRotation.eulerAngles.z < 210)
        {
            nextRotation.eulerAngles = new Vector3(0, 0, 180f); 
        }

        if(nextRotation.eulerAngles.z > 240 && nextRotation.eulerAngles.z < 300)
        {
            nextRotation.eulerAngles = new Vector3(0, 0, -90f); 
        }
        

        if(!gameControllerScript.flashback)
	    {
	    	level.transform.rotation = nextRotation;
	    }
        MissileStalagtiteScript.rotation = false;
        Enemy2Script.rotation = false;
		rotate = false;



        if(decors != null)
		{
			foreach(Transform child in decors.transform)
			{
			    child.GetComponent<ParallaxBackground>().UpdateParallax(rotationState);
			}
		}
		

        SpawnNewZoneRotation();

        if((!gameControllerScript.flashback && !charaScript.getIsEnded()) || (gameControllerScript.flashback && !secondScript.getIsEnded()))
		{
	        if(!gameControllerScript.flashback)
	        {
				charaScript.setIsGone(true);
				charaScript.setControlOK(true);
			}
			else
			{
				secondScript.setIsGone(true);
				secondScript.setControlOK(true);
			}
			powerjump = true;
			StartCoroutine(this.PowerJump());

			//Attend que le character soit tangible à nouveaux
			StartCoroutine(this.FinRotationChara());
		}
			
        if(!gameControllerScript.flashback)
        {
			Camera.main.transform.rotation = new Quaternion();
		}
		
        //Attend que les enemies 1 soient tangible à nouveaux
        StartCoroutine(this.FinRotationEnemy1());

		GameController.rotationNow = false;
		
    }

	//Rend le character tangible à nouveau lors d'une rotation
	private IEnumerator FinRotationChara()
	{
		character.GetComponent<Rigidbody2D>().gravityScale = 1.0f;
	 	// Waits one frame with gravity already back before interpolation is enabled and the
	 	// rotation cleared.
	 	yield return new WaitForSeconds(0f);
		character.GetComponent<Rigidbody2D>().interpolation = RigidbodyInterpolation2D.Interpolate;
	    character.transform.rotation = new Quaternion();

		if(!gameControllerScript.flashback && charaScript.getRotationBackDash()) 
		{
			charaScript.RotationBackDash();
			charaScript.Flip();
		}
	}

	//Rend les enemies 1 (Scéléno, Trogon et Hoop !) tangible à nouveaux lors d'une rotation
	private IEnumerator FinRotationEnemy1()
    {
    	// Enemies are restored 0.1 s after the turn so they fall and start moving in the new
    	// orientation.
    	yield return new WaitForSeconds(0.1f);

    	if(!gameControllerScript.getEchap())
		{

			//REMISE A 0 DE LA ROTATION DES ENEMIES 1
			if(trogogluxes != null && trogogluxes.transform.childCount != 0)
	        {
				foreach(Transform enfant in trogogluxes.transform)
				{
					//On remet la sphère d'Alpha en collision
					if(enfant.name == "Alpha" && enfant.GetComponent<AlphaScript>() != null)
					{
						if(!enfant.GetComponent<AlphaScript>().GetCooldownDamage())
						{
							enfant.GetComponent<AlphaScript>().setImmobile(false);
						}
					}


					//On réactive Beta
					if(enfant.name == "Beta" && enfant.GetComponent<BetaScript>() != null)
					{
						enfant.GetComponent<BetaScript>().SetFallen(true);
						enfant.GetComponent<BetaScript>().SetAngle(0);
						enfant.GetComponent<Rigidbody2D>().AddForce(new Vector2(50, 150));
						enfant.GetComponent<BetaScript>().GetComponent<Rigidbody2D>().gravityScale = 1;
					}
					
					//On réactive la sphère de Gamma
					if(enfant.name == "SphereGamma" && enfant.GetComponentsInChildren<Transform>()[1].GetComponent<GammaScript>() != null)
					{
						if(!enfant.GetComponentsInChildren<Transform>()[1].GetComponent<GammaScript>().GetVisible())
						{
							enfant.GetComponentsInChildren<Transform>()[1].GetComponent<GammaScript>().SetVisible(true);
						}
					}

					enfant.transform.rotation = new Quaternion();
				}
			}

			if(doppelgangers != null && doppelgangers.transform.childCount != 0)
	        {
				foreach(Transform child in doppelgangers.transform)
				{
					child.transform.rotation = new Quaternion();
				}
			}
				

		    if(gameControllerScript.numMonde == 1)
		    {
				foreach (Transform child in worldEnemy.transform)
				{
				    child.GetComponent<HoopScript>().ChangeBody(true);
				    child.GetComponent<HoopScript>().SetFallen(true);
				    child.GetComponent<Rigidbody2D>().AddForce(new Vector2(500, 0));
				    child.transform.rotation = new Quaternion();
				    child.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -10);
				    child.GetComponentsInChildren<Transform>()[child.GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>().SetBool("Chute", true);
				   
				    // Hoops facing left are flipped back, so they all face the same way after a
				    // turn.
				    if(child.transform.localScale.x == -1)
				    {
				        child.GetComponent<HoopScript>().Flip(false);
				    }
				}
		    }

		    if(gameControllerScript.numMonde == 2)
		    {
				foreach (Transform child in worldEnemy.transform)
				{
				    child.GetComponent<MegamolonScript>().ChangeBody(true);
				    child.GetComponent<MegamolonScript>().SetFallen(true);
				    child.GetComponent<Rigidbody2D>().AddForce(new Vector2(500, 0));
				    child.transform.rotation = new Quaternion();
				    child.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -10);
				    child.GetComponentsInChildren<Transform>()[child.GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>().SetBool("Chute", true);
				    
				    if(UnityEngine.Random.Range(0, 2) > 0)
				    {
				        child.GetComponent<MegamolonScript>().Flip(false);
				    }
				}
			}

			if(gameControllerScript.numMonde == 3)
		    {
				foreach (Transform child in worldEnemy.transform)
				{
				    child.GetComponent<Rigidbody2D>().AddForce(new Vector2(-50, 0));
				    child.GetComponent<CythotekScript>().setImmobile(false);
				    child.transform.rotation = new Quaternion();
				    
				    if(UnityEngine.Random.Range(0, 2) > 0)
				    {
				        child.GetComponent<CythotekScript>().Flip(false);
				    }
				}
		    }
		    
		    if(gameControllerScript.numMonde == 4 && !gameControllerScript.flashback)
		    {
				foreach (Transform child in worldEnemy.transform)
				{
				    child.GetComponent<Rigidbody2D>().AddForce(new Vector2(-50, 0));
				    child.transform.rotation = new Quaternion();
				}
		    }
		    
		    if(gameControllerScript.numMonde == 5)
		    {
				foreach (Transform child in worldEnemy.transform)
				{
				    // An exploded robot has no body left and is on its way out.
				    if(child.GetComponent<Rigidbody2D>() == null)
				    {
				        continue;
				    }
				    child.GetComponent<Rigidbody2D>().AddForce(new Vector2(-50, 0));
				    child.GetComponent<RouxbotScript>().setImmobile(false);
				    child.transform.rotation = new Quaternion();
				    
				    if(UnityEngine.Random.Range(0, 2) > 0)
				    {
				        child.GetComponent<RouxbotScript>().Flip(false);
				    }
				}
		    }
		}
    }

    /// <summary>
    /// Shows and activates only the yellow balls whose rotation matches the new state and hides the
    /// rest.
    /// </summary>
    private void SpawnNewZoneRotation()
    {
        //On n'active que les boules jaunes de l'état courant
        if(GameObject.Find("Rotations") != null)
        {
			foreach(Transform child in GameObject.Find("Rotations").transform)
	        {
	            // Balls are added to rotationBalls again on every turn, so the list grows with
	            // duplicates each time.
	            rotationBalls.Add(child.gameObject);

	            if(child.GetComponent<RotationBall>().rotation == rotationState)
	            {
	                child.gameObject.SetActive(true);
	                child.GetComponent<RotationBall>().Activate(true);
	            }
	            else
	            {
	                child.gameObject.SetActive(false);
	                child.GetComponent<RotationBall>().Activate(false);
	            }           
	        }
		}
    }

    //Destruction du point d'activation de la rotation
    private IEnumerator DestroyRotation()
    {
        yield return new WaitForSeconds(0.5f);
        this.gameObject.GetComponent<Collider2D>().enabled = false;
    }


    //Getter Setter
    public bool GetRotate()
    {
        return rotate;
    }
    
    public int GetRotationState()
    {
        return rotationState;
    }

    /// <summary>
    /// Sets the orientation without animating; it must stay within 0..3 for the wrap logic in
    /// RotationUpdate.
    /// </summary>
    public void SetRotationState(int value)
    {
        rotationState = value;
    }

}
