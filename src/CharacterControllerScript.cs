using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class CharacterControllerScript : MonoBehaviour
{

	public bool _vilbel;

	public float maxSpeed = 10f;					//Vitesse de déplacement max
	public float speedGround = 5.3f;				//Vitesse de déplacement au sol
	public float speedCeiling = 6.3f;				//Vitesse de déplacement au plafond
	private bool facingRight = true;				//Orienté à droite ?

	private bool _deDos;
	private bool etatSaut = false;
	private bool isGone;							//Le perso n'est ni bloqué, ni stoppé
	public bool depart;							//Arret ou non
	public int speedDirection;					//Direction de la course 
	public float wallJumpForce;					//Force du saut de mur
	public bool controlOK;							//Contrôles actifs ?
	
	public static bool justCatapulted = false;		//Viens-je juste d'être catapulté ?
	public static bool catapulted = false;			//Suis-je catapulté ?
	public static bool catapultedCeil = false;		//Suis-je catapulté vers le plafond ?
	public static bool isFlip = false;				//Suis-je contre un mur ?
	public GameObject traversable;					//GameObject traversable
	public bool firstEnded = false;					//Première fois où Ended est appelée ?
	private bool isEnded = false;					//Le GameObject a t-il la fin ?
	public Animator anim;							//Animations
	public Animator animBouche;						//Animations au niveau de la bouche
	public GameObject Bouche;						//GameObject de la bouche
	public GameObject Yeux;							//GameObject des yeux
	public float waitEnd;							//Attente de fin

	public float _jumpForce = 550f;					//Force de saut pour atteindre une hauteur d'environ 2 blocs
	private float bonusJump = 60f;					//Bonus de saut si on chute et que l'on saute
	private bool jump = false;						//Saut du perso ?
	private bool cooldownJump = false;				//Pause avant un nouveau saut
	private bool grounded = false;					//Perso au sol ?
	private bool justWallJumped = false;			//Perso viens-t-il de faire un saut de mur

	private bool onBreakable;                       //Le perso se trouve sur un élément brisable
    private bool onBreakableAir;                    //Le perso à touché un élément brisable dans les airs
    private bool backdash = false;					//Le personnage est en Backdash
	private bool isTraversing;						//Le perso est-il en train de traverser ? (piçots,tenseur)
	private bool decalCollide = false;				//Le perso se trouve-t-il dans un mur ?
	private bool flat = false;						//Est-il aplati ?
	private bool crushDetected = false;				//Fonction Mort dû à l'écrasement
	private float waitFlat;							//Attente pour l'application effet d'aplati
	private float timeShock = 0;					//Attente pour le choc au mur
	public float waitRotateBackdash;				//Attente pour Back Dash

	public bool flipOK;								//Autorisé à retourner le personnage ?
	public GameObject[] prefabBackdash;				//Les fantomes du back dash si le perso tourne vers la droite
	public GameObject[] prefabBackdashInv;			//Les fantomes du back dash si le perso tourne vers la gauche
	private float speedScenar = 0;					//Vitesse indiquée par le dialogue
	private Vector3 posTemp;
	private bool touchingMoving;					//LE PERSONNAGE EST-IL DANS UN MUR ?
	private bool FlipWall1;							//Le perso se retourne-t-il contre un mur ?
	private bool rotationBackDash;					//La coroutine de rotation est-elle OK ?
	public bool doubleControl;						//La rotation a-t-elle été prise en compte ?
	private bool immobile;							//Le personnage est-il immobilisé ?
	private int i;									//Compteur d'images du Backdash
	private int j;									//Index du fantome de Backdash

	private bool wallJump;							//Contre un mur ?  
	private bool walled = false;					//Est-on contre un mur ?

    //Grounded
    public float groundRadius;                      //Rayon pour le groundCheck
    public LayerMask whatIsGround;                  //Qu'est-ce que c'est, le sol ? (actuel)
    public LayerMask whatIsSolDur;                  //Qu'est-ce que c'est, le sol solide ?
    public LayerMask whatIsBreakable;               //Qu'est-ce que le sol destructible ?
    public LayerMask whatIsCeiling;                 //Qu'est-ce que c'est, le plafond ?
    public LayerMask whatIsMovings;                 //Qu'est-ce que c'est, le bloc mouvant ?
    private Transform groundCheck;                  //Check de collision avec le sol

	public LayerMask whatIsWall;					//Qu'est-ce que le mur ?
	public float xRay;                              //Distance de départ du Raycast horizontal
    public float yRay;                              //Distance vers le haut à partir du centre du collider
	public float lengthRay;							//Longueur du Ray
	
	private RaycastHit2D hit;						//Test de collision d'un raycast passé dans le Mur mais pas dans le sol
	private RaycastHit2D hit2;						//Test de collision d'un raycast passé dans le Mur mais pas dans le sol version 2
	private RaycastHit2D hitBreakable;              //Le raycast qui permet de détecter les éléments brisables
	private RaycastHit2D hitBreakable2;             //version2 du raycast sur éléments brisables
    private bool hitCeiled = false;					//Le raycast Ceil a t-il détecté quelque chose ?
	private bool hitCeiled2 = false;				//Le raycast Ceil a t-il détecté quelque chose v2 ?
	private bool hitMovings = false;				//Le raycast Movings a t-il détecté quelque chose ?
	private bool ceiled = false;					//Est-on sur un plafond ?
	private bool isAttach = false;					//Le persoonnage est-il attaché ?
	private bool ceilJump = false;					//Le personnage va t-il faire un ceiljump ?

	public float yRayCeil;                          //Distance vers le haut à partir du centre du collider pour LedgeClimb
	public float lengthRayCeil;						//Longueur du Ray pour LedgeClimb

	//Sons
	private SoundScript soundScript;				//Script qui gère les sons

	//Game Controller
	private GameObject gameController;				//GameObject GameController
	private GameController gameControllerScript;	//Script GameController

	//Invincibilité
	private bool _invincible = false;				//Le perdonnage est-il invincible ?
	private bool _looksInvincible = false;			//L'effet visible est-il affiché ?
	private float _timeInvincible;					//Temps d'invincibilité restant

	public bool _throughGrid = false;				//Peut traverser la grille
	public GameObject _particleInvincible;			//Particules de base de l'invincibilité

	private bool _isPicking = false;				//Le perso est-il en cours de picking ?

	public GameObject _bigLight;					//GameObject pour la grosse lumière

	//Gestion lumiere
	private bool _lighten;							//Allumé ?
	private bool _decreaseLight;					//Atténue ?
	private float _timeLight = 0f;					//Temps allumé
	private float _timeChangeLight = 0f;			//Temps en cours
	private float _valueLight = 0f;					//Intensité de la lumière
	private bool _hiding = false;					//Se cache-t-il ?

	private bool _dash;								//Le personnage fait-il un dash ?
	private bool _justDashed;						//Vient d'effectuer le dash
	public bool _canDash = false;					//Le personnage peut-il faire un dash ?

	private GameObject[] fantome = new GameObject[5];//Tableau de Backdash afficher

	/// <summary>
	/// Expects the Animator on the last child transform and the ground check on child 1. A starting
	/// localScale.x of -1 means facing left.
	/// </summary>
	void Start(){
		
        //Bibliothèque
        soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();
        gameController = Bibliotheque.bibliotheque["gameController"];
        gameControllerScript = gameController.GetComponent<GameController>();

        isAttach = false;							//Le personnage n'est pas attaché
		// The Animator lookup depends on the child order in the hierarchy.
		anim = GetComponentsInChildren<Transform> () [GetComponentsInChildren<Transform>().Length-1].GetComponent<Animator> (); 			//Animator se trouve dans le dernier enfant
		isEnded = false;							//Le personage n'a pas déclenché le trigger de fin
		jump = false;								//Le personnage ne saute pas
		ceilJump = false;							//Le personnage ne saute pas du plafond
		hitCeiled = false;							//Le raycast ne touche pas le plafond
		hitCeiled2 = false;							//Le raycast ne touche pas le plafond 2
		backdash = false;							//Le personnage ne back dash pas
		isTraversing = false;						//Le perso ne traverse rien
		anim.SetBool ("Depart", depart);			//Le personnage part avec une anim d'arrêt ou non
		flat = false;								//Le personnage n'es pas aplati
		catapulted = false;
		justCatapulted = false;
		flipOK = true;
		justWallJumped = false;
		touchingMoving = false;
		firstEnded = false;
		immobile = false;

		groundCheck = transform.GetChild (1);
		posTemp = new Vector3();

		GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;

		timeShock = 0f;

		if (transform.localScale.x == -1)
			facingRight = false;
	}

	/// <summary>
	/// Runs the whole physics step: picks the run speed, sets velocity, then probes ground,
	/// breakable blocks, ceiling and walls, and reacts in that order, since later steps read the
	/// flags set by earlier ones.
	/// </summary>
	private void FixedUpdate()
	{
        if (depart) {
			if (isAttach && !grounded) {
				maxSpeed = speedCeiling;
			} else {
				maxSpeed = speedGround;
			}
		}

        if (!GameController.rotationNow) {
			if (isGone && (grounded || wallJump && !backdash) && !catapulted && !justCatapulted && !_justDashed) {
				GetComponent<Rigidbody2D> ().velocity = new Vector2 (speedDirection * maxSpeed, GetComponent<Rigidbody2D> ().velocity.y);
			} else if (isGone) {
				if (ceiled) {
					if (!backdash && !justCatapulted && !catapulted && !_justDashed) {
						GetComponent<Rigidbody2D> ().velocity = new Vector2 (speedDirection * maxSpeed, 2f);
					}
				}
			}
		}
		// All probing and state changes stop once the level has ended or while
		// GameController.rotationNow is set.
		if (!isEnded && !GameController.rotationNow) {
			if (isTraversing) {
				// While traversing, only hard ground (whatIsSolDur) counts, and with two circles
				// instead of three.
				if (Physics2D.OverlapCircle (new Vector2(groundCheck.position.x + 0.025f * speedDirection, groundCheck.position.y),groundRadius,whatIsSolDur) || Physics2D.OverlapCircle (new Vector2(groundCheck.position.x - 0.085f * speedDirection, groundCheck.position.y),groundRadius,whatIsSolDur)) {
					grounded = true;
				} else {
					grounded = false;
				}
			} else {
                //Grounded
                grounded = (Physics2D.OverlapCircle(new Vector2(groundCheck.position.x + 0.025f * speedDirection, groundCheck.position.y), groundRadius, whatIsGround)
                || Physics2D.OverlapCircle(new Vector2(groundCheck.position.x - 0.135f * speedDirection, groundCheck.position.y), groundRadius, whatIsGround)
                || Physics2D.OverlapCircle(new Vector2(groundCheck.position.x - 0.085f * speedDirection, groundCheck.position.y), groundRadius, whatIsGround))
                && !(backdash || anim.GetBool("WallJump"))
                || Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y - GetComponent<Collider2D>().bounds.size.y / 4), new Vector2(0, -1 * lengthRay), 0.2f, whatIsMovings);
			}

            //onBreakable
            onBreakable = Physics2D.OverlapCircle(transform.position, 0.35f, whatIsBreakable);
            hitBreakable = Physics2D.Raycast(new Vector2(transform.position.x + GetComponent<Collider2D>().bounds.size.x / 2.5f * speedDirection, transform.position.y + GetComponent<Collider2D>().bounds.size.y / 4), new Vector2(speedDirection/2f * lengthRay, -1 * lengthRay), lengthRay, whatIsBreakable);
            hitBreakable2 = Physics2D.Raycast(new Vector2(transform.position.x + GetComponent<Collider2D>().bounds.size.x / 2.5f * speedDirection, transform.position.y - GetComponent<Collider2D>().bounds.size.y / 2.5f), new Vector2(speedDirection/2f * lengthRay, 1 * lengthRay), lengthRay, whatIsBreakable);
            onBreakableAir = hitBreakable || hitBreakable2;

			//Fonction Grounded anti bug
			if (ceiled && isTraversing) {
				grounded = false;
			}
			if ((GetComponent<Rigidbody2D> ().velocity.y > 0.5f) && isTraversing) {
				grounded = false;
			}
			if (anim != null) {
				anim.SetBool ("Ground", grounded);			//On envoie le résultat à l'animation pour matcher les mouvements avec le sol
			}

            //XRAY Ceiling
            //Détecteur de ledge climb / vertical / bord de grimpe
			hitCeiled = Physics2D.Raycast (new Vector2 (transform.position.x-0.1f, transform.position.y + yRayCeil), new Vector2 (0.1f, lengthRayCeil + 0.05f), lengthRayCeil, whatIsCeiling);
			hitCeiled2 = Physics2D.Raycast (new Vector2 (transform.position.x+0.1f, transform.position.y + yRayCeil), new Vector2 (-0.1f, lengthRayCeil + 0.05f), lengthRayCeil, whatIsCeiling);
			// A backdash or a jump off the ceiling suppresses ceiling contact so the hero does not
			// re-attach at once.
			ceiled = (hitCeiled || hitCeiled2) && !backdash && !ceilJump;
			if (!grounded && anim!=null) {
				anim.SetBool ("Ceiling", ceiled);
			}

			//Détecteur de blocs à attrapper (ledge climb / horizontal / bord de grimpe)
			if (grounded) {
				hit = Physics2D.Raycast (new Vector2 (transform.position.x + GetComponent<Collider2D> ().bounds.size.x / 2.5f * speedDirection, transform.position.y + GetComponent<Collider2D> ().bounds.size.y / 2.5f), new Vector2 (speedDirection/2f * lengthRay, -1 * lengthRay), lengthRay, whatIsWall);
				hit2 = Physics2D.Raycast (new Vector2 (transform.position.x + GetComponent<Collider2D> ().bounds.size.x / 2.5f * speedDirection, transform.position.y - GetComponent<Collider2D> ().bounds.size.y / 2.5f), new Vector2 (speedDirection/2f * lengthRay, lengthRay), lengthRay, whatIsWall);
			} else {
				hit = Physics2D.Raycast (new Vector2 (transform.position.x + GetComponent<Collider2D> ().bounds.size.x / 2.5f * speedDirection, transform.position.y + GetComponent<Collider2D> ().bounds.size.y / 4), new Vector2 (speedDirection/2f * lengthRay, -lengthRay), 0.1f, whatIsWall);
				hit2 = Physics2D.Raycast (new Vector2 (transform.position.x + GetComponent<Collider2D> ().bounds.size.x / 2.5f * speedDirection, transform.position.y - GetComponent<Collider2D> ().bounds.size.y/2.5f), new Vector2 (speedDirection/2f * lengthRay, lengthRay), 0.1f, whatIsWall);
			}
			hitMovings = Physics2D.Raycast (new Vector2 (transform.position.x + GetComponent<Collider2D> ().bounds.size.x / 2.5f * speedDirection, transform.position.y), new Vector2 (speedDirection/2f * lengthRay, 0), 0.2f, whatIsMovings);
			walled = hit || hit2 || hitMovings;

			anim.SetBool ("Wall", walled);
			if (walled) {
				anim.SetBool ("WallJump", false);
				//Backdash auto sur le mur
				if (((grounded && GetComponent<Rigidbody2D>().velocity.y<0.2f) || ceiled) && !backdash && flipOK && !catapulted && !justCatapulted) {
					// isFlip and FlipWall1 stay set for 0.2 s (CoolDownFlip), so the landing check
					// further down does not flip a second time.
					isFlip = true;
					FlipWall1 = true;
					StartCoroutine (CoolDownFlip ());
					Flip ();
				} else {
					if (!catapulted && !justCatapulted && !ceiled) {
						wallJump = true;
						StopRun();
						if (!isAttach && !ceiled) {
							GetComponent<Rigidbody2D> ().AddForce (new Vector2 (speedDirection * 75, 0));
						}
					}
				}
				if (!ceiled) {
					isAttach = false;
				}
			}
			//Fonction WallJump anti bug
			if (wallJump && !walled) {
				if (!justCatapulted && !catapulted && !backdash && justWallJumped) {
					GetComponent<Rigidbody2D> ().velocity = new Vector2 (5f * speedDirection, GetComponent<Rigidbody2D> ().velocity.y);
				} else if (justWallJumped || !justCatapulted && !catapulted && !backdash && !_justDashed) {
					GetComponent<Rigidbody2D> ().velocity = new Vector2 (5 * speedDirection, GetComponent<Rigidbody2D> ().velocity.y);
				}
			}

			//Remise à zero plafond et mur
			if (grounded) {

				// Crushing is only resolved on landing: a crush flag set in the air kills the hero
				// on the next grounded step.
				if (crushDetected) {
					gameControllerScript.setCharaIsDead (true);
					soundScript.PlaySound("end_failure",-1f,0f);
				}
				anim.SetBool("Ceiling",false);
				if (!_vilbel) {
					stopSound ("ceiling hang");
				}
				if (!walled) {
					catapultedCeil = false;
				}
				isAttach = false;
				ceilJump = false;
				//Remise à zero saut
				if (jump) {
					if (depart) {
						if (isGone && !immobile) {
							StartRun();
						}
						if (GetComponent<Rigidbody2D> ().velocity.x > 0.1 || GetComponent<Rigidbody2D> ().velocity.x < -0.1) {
							waitFlat = 0.15f;
						} else {
							waitFlat = 0.05f;
						}
					} else {
						waitFlat = 0.05f;
					}
					jump = false;
					StartCoroutine (Flatten (waitFlat));
				}
			}
			if (grounded && wallJump) {
				//Backdash auto sur le mur ou continuer la course après wall jump
				if (walled && !backdash && flipOK) {
					if (GetComponent<Rigidbody2D> ().velocity.y < 0.5f && !catapulted) {
						isFlip = true;
						StartCoroutine (CoolDownFlip ());
						if (!FlipWall1) {
							Flip ();
						}
					}
				}
				wallJump = false;
				if (!immobile) {
					StartRun();
				}
			}

			//Remise à zero attach
			if (ceiled && !isAttach && !catapultedCeil) {
				if (wallJump) {
					wallJump = false;
				}
				catapulted = false;
				if (depart) {
					StartRun();
				}
				StartCoroutine (AttachToCeiling ());
			}
			//anti bug
			if (!grounded && !ceiled) {
				if ((tag == "Player")|| (tag == "Doppelganger")) {
					if (!_vilbel) {
						stopSound ("ceiling hang");
					}
					jump = true;
				}
			}

			//Back Dash
			if (backdash) {
				// i counts fixed steps of the backdash. Ghosts spawn at i = 3, 6, 9, 12, 15, so j
				// runs 0..4. That gives five ghosts, matching the size of fantome;
				// prefabBackdash and prefabBackdashInv need at least five entries. The dash ends
				// at i = 16.
				i++;
				if (i % 3 == 0 && !isEnded && i < 16) {
					if (!_vilbel || (_vilbel && tag == "Doppelganger")) {
						if (transform.localScale.x == 1)
							fantome [j] = Instantiate (prefabBackdash [j], new Vector3 (transform.position.x, transform.position.y, 5), transform.rotation);
						else if (transform.localScale.x == -1)
							fantome [j] = Instantiate (prefabBackdashInv [j], new Vector3 (transform.position.x, transform.position.y, 5), transform.rotation);
						fantome [j].transform.parent = transform.parent;
						StartCoroutine (DestroyFantomes (fantome [j]));
						j++;
					}
				}
				if (i >= 16) {
					backdash = false;
				}
				if (!justCatapulted && !catapulted) {
					GetComponent<Rigidbody2D> ().velocity = new Vector2 (4 * speedDirection, GetComponent<Rigidbody2D> ().velocity.y);
				}
			}

			//Gestion de l'invincibilité
			if (_invincible)
			{
				// Invincibility lasts 5 s of fixed time. When it ends, collisions with layer 16
				// come back and the visual effect is undone only if it was shown.
				_timeInvincible += Time.fixedDeltaTime;
				if (_timeInvincible > 5f)
				{
					_timeInvincible = 0.0f;
					_invincible = false;
					anim.SetBool("Invincible", _invincible);
					if (_bigLight != null)
					{
						_bigLight.GetComponent<Light>().intensity = 0.0f;
					}
					_particleInvincible.GetComponent<ParticleSystem>().Stop();

					if (_looksInvincible)
					{
						Camera.main.GetComponent<TransitionCamera>().TransitionFadeIn(0.1f, false, 1);
						Camera.main.GetComponent<TransitionCamera>().TransitionFadeIn(0.1f, true, 1);

						//Réactiver les lumières
						GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length-2].GetComponent<Animator>().SetInteger("NumAnim", 2);
					}
					Physics2D.IgnoreLayerCollision(this.gameObject.layer,16,false );

					//Visible ?
					_looksInvincible = false;
				}
			}
			
			//Lumière
			if (_lighten)
			{
				// The light stays full for 80% of _timeLight, then fades over the remaining 20%.
				_timeChangeLight += Time.fixedDeltaTime;
				if (_timeChangeLight >= (_timeLight*0.8f))
				{
					DecreaseLight();
				}
			}
			if(_decreaseLight)
			{
				_timeChangeLight += Time.fixedDeltaTime;
				// _valueLight is removed once per fixed step. Example with _timeLight = 10 and a
				// 0.02 s step: 0.16 / 2 = 0.08 per step over 2 s = 100 steps, which removes
				// exactly the starting intensity of 8. With another fixed step the fade is not
				// exact, so intensity is forced to 0 at the end.
				_bigLight.GetComponent<Light>().intensity -= _valueLight;
				if (_timeChangeLight >= (_timeLight*0.2f))
				{
					_timeChangeLight = 0;
					_decreaseLight = false;
					_bigLight.GetComponent<Light>().intensity = 0;
				}
			}

			
		}
	}

	/// <summary>
	/// Jumps back against the running direction with velocity (-3 * speedDirection, 4) and starts
	/// the ghost trail counted in FixedUpdate. i and j are reset here, so each backdash spawns its
	/// own five ghosts.
	/// </summary>
	public void RotationBackDash()
	{

		i = 0;
		j = 0;
		isGone = true;
		rotationBackDash = false;
		GetComponent<Rigidbody2D>().velocity = new Vector2(-3 * speedDirection, 4);
		backdash = true;
		anim.SetBool("Wall",false);
		playSound("dash");
		StartRun();
	}

	void Update(){

		//Animation saut
		if (anim != null) {
			anim.SetInteger("EtatSaut",(int)GetComponent<Rigidbody2D> ().velocity.y);
		}

		if (!isEnded && !GameController.rotationNow) {
			//Backdash
			anim.SetBool ("Backdash", backdash);
			//Flat
			anim.SetBool ("Flat", flat);
			if (Input.GetKeyDown (KeyCode.LeftArrow)) {
				// Pressing left turns the hero when it faces right, or starts it when it stands
				// still on the ground facing left. In the air or while rising it also backdashes,
				// except on the ceiling.
				if (((!facingRight && !isGone && !walled && grounded) || facingRight) && controlOK && !backdash) {
						if (!grounded || (grounded && GetComponent<Rigidbody2D> ().velocity.y > 0.5f)) {
							if (!ceiled && !GameController.rotationNow) {
								RotationBackDash ();
							} else {
								soundScript.PlaySound ("changeArrow",-1f, 0);
							}
						} else {
							soundScript.PlaySound ("changeArrow",-1f, 0);
						}
						if (!isGone) {
							if (transform.localScale.x == 1f)
								Flip ();
							immobile = false;
							StartRun();
						} else {
							Flip ();
						}
						if (!depart) {
							Depart ();
						}
						// speedDirection is forced to -1 last, whatever the flips above did to it.
						if (transform.localScale.x == 1)
							FlipImage (transform);
						speedDirection = -1;
				}

			}

			if (Input.GetKeyDown (KeyCode.RightArrow)) {
				if (((facingRight && !isGone && !walled && grounded) || !facingRight) && controlOK && !backdash) {
						if (!grounded || (grounded && GetComponent<Rigidbody2D> ().velocity.y > 0.5f)) {
							if (!ceiled && !GameController.rotationNow) {
								RotationBackDash ();
							} else {
								soundScript.PlaySound ("changeArrow",-1f, 0);
							}
						} else {
							soundScript.PlaySound ("changeArrow", -1f,0);
						}
						if (!isGone) {
                            if (transform.localScale.x == -1f)
                                Flip();
							immobile = false;
							StartRun();
						} else {
							if (depart) {
								Flip ();
							}
						}
						if (!depart) {
							Depart ();
						}
						// speedDirection is forced to 1 last, whatever the flips above did to it.
						if (transform.localScale.x == -1)
							FlipImage (transform);
						speedDirection = 1;
				}
			}

			//Changer sens touch
			if (InputManager.instance.changeKey && controlOK && !backdash) {
				MoveOneTouch ();
			}
            //Up
            if (InputManager.instance.jumpKey && controlOK && !ceiled && !cooldownJump) {
                cooldownJump = true;
                StartCoroutine(CooldownJump());
                if (grounded || (wallJump && walled)) {
                    if(!depart){
                        MoveOneTouch();
                    }
                    Jump(_jumpForce);
                } else if (!_dash && _canDash)
                {
                    StartCoroutine(Dash());
                }
            }
            //Up if ceiling
            if (isAttach && InputManager.instance.jumpKey && controlOK) {
				CeilJump ();
			}

        } else {
			// firstEnded makes the end sequence run only once. Colliders are destroyed so nothing
			// can touch the hero while it shrinks into the exit.
			if (isEnded && !firstEnded) {
				for (int i = 0; i < GetComponents<Collider2D> ().Length; i++)
					Destroy (GetComponents<Collider2D> () [i]);
				GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, 0);
				GetComponent<Rigidbody2D> ().gravityScale = 0;
				StopRun ();
				backdash = false;
				if (anim != null && !gameControllerScript.getCharaIsDead()) {
					anim.SetBool ("Backdash", backdash);
					anim.SetInteger ("NumAnimScenario", -10);
					anim.SetInteger ("Expression", 5);
					setBouche (1);
				}
				StartCoroutine (CharaDisappear ());
				if (!_vilbel) {
					stopSound ("running");
				}
				if (!_vilbel) {
					stopSound ("ceiling hang");
				}

				//Faire disparaitre la bulle
				if (GameObject.Find("CanvasDialoguevridniX") != null && name == "vridniX") {
					StartCoroutine(FadeBulle ());
					if (gameControllerScript.GetTypeEnd() == 1) {
						GetComponentsInChildren<Transform> () [1].gameObject.GetComponent<Renderer> ().enabled = false;
					}
				}
				firstEnded = true;
			}

			else if (GameController.rotationNow) {
				// During a rotation the change key only records a pending backdash, read through
				// getRotationBackDash.
				if (InputManager.instance.changeKey) {
					rotationBackDash = true;
				}
			}
		}
	}

	//Character departing
	public void Depart(){

		depart = true;
		immobile = false;
		anim.SetBool ("Depart", depart);
		StartRun();
	}

	//Changer la direction du perso
	public void MoveOneTouch(){
		// Direction is taken from the sprite scale, so localScale.x must be exactly 1 or -1.
		speedDirection = (int) transform.localScale.x;
		anim.SetBool ("Depart", true);
		if (!grounded || (grounded && GetComponent<Rigidbody2D> ().velocity.y > 0.5f)) {
			if (!ceiled && !GameController.rotationNow) {
				RotationBackDash ();
			} else {
				playSound ("changeArrow");
			}
		} else {
			playSound ("changeArrow");
		}
		if (depart) {
			if (!isGone && !walled) {
				immobile = false;
				StartRun();
			}else {
				Flip ();
			}
		} else if (!depart) {
			if (transform.localScale.x == -1 || (facingRight && isGone))
				Flip ();
			Depart ();
		}
	}

	//Attente entre deux sauts
	public IEnumerator CooldownJump(){
        yield return new WaitForSeconds(0.02f);
        cooldownJump = false;
	}

    /// <summary>
    /// A short burst: horizontal speed is set and pushed for 0.06 s, then the speed from before the
    /// dash is restored with vertical speed 0. _dash blocks a new dash for 0.56 s in all.
    /// </summary>
    public IEnumerator Dash()
    {
        _dash = true;
        _justDashed = true;
        float speedXtemp = GetComponent<Rigidbody2D>().velocity.x;
        GetComponent<Rigidbody2D>().velocity = new Vector2(5.3f * speedDirection, 0);
        GetComponent<Rigidbody2D>().AddForce(new Vector2(1250 * speedDirection, 0));
        backdash = false;
        yield return new WaitForSeconds(0.06f);
        _justDashed = false;
        GetComponent<Rigidbody2D>().velocity = new Vector2(speedXtemp, 0);
        yield return new WaitForSeconds(0.5f);
        _dash = false;
    }

	//Faire disparaitre la bulle
	public IEnumerator FadeBulle(){
		// Each call lowers _alpha by 0.04 and restarts itself, so the bubble and its text fade out
		// after about 25 calls. _alpha is a field and is never reset.
		GameObject bulle = GameObject.Find ("CanvasDialoguevridniX").GetComponentsInChildren<Transform> () [1].gameObject;
		if (bulle.GetComponent<Image> ().color.a > 0) {
			_alpha -= 0.04f;
			bulle.GetComponent<Image> ().color = new Color (bulle.GetComponent<Image> ().color.r, bulle.GetComponent<Image> ().color.g, bulle.GetComponent<Image> ().color.b, _alpha);
			bulle.GetComponentsInChildren<Transform> () [1].GetComponent<Text> ().color = new Color (bulle.GetComponentsInChildren<Transform> () [1].GetComponent<Text> ().color.r, bulle.GetComponentsInChildren<Transform> () [1].GetComponent<Text> ().color.g, bulle.GetComponentsInChildren<Transform> () [1].GetComponent<Text> ().color.b, _alpha);
			yield return new WaitForSeconds(0.001f);
			StartCoroutine (FadeBulle ());
		}
	}

	//Ceil jump
	public void CeilJump(bool stop = false){
        // Dropping from the ceiling breaks the fragile block the hero hangs on, if there is one
        // within 0.35.
        if (onBreakable && Physics2D.OverlapCircle(transform.position, 0.35f, whatIsBreakable) != null) {
            Physics2D.OverlapCircle(transform.position, 0.35f, whatIsBreakable).transform.parent.gameObject.GetComponent<Breakable>().GoBreak();
        }
        ceilJump = true;
		GetComponent<Rigidbody2D> ().gravityScale = 1;
		playSound("quit_ceiling");
		if (stop) {
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (0,0);
		}
	}

	//Jump method
	public void Jump(float jumpForce){ 

		anim.SetBool("Ground", false);
		anim.SetInteger ("EtatSaut", (int)GetComponent<Rigidbody2D>().velocity.y);
		if (wallJump) {
            if (onBreakableAir) {
                if(hitBreakable) {
                    hitBreakable.collider.transform.parent.gameObject.GetComponent<Breakable>().GoBreak();
                } else if (hitBreakable2) {
                    hitBreakable2.collider.transform.parent.gameObject.GetComponent<Breakable>().GoBreak();
                }
            }
			// Speed is set to (0, 2) before the push so every wall jump starts from the same state
			// and reaches the same height. Flip at the end sends the hero away from the wall.
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (0,2);
			GetComponent<Rigidbody2D> ().AddForce (new Vector2(0, 0));
			GetComponent<Rigidbody2D> ().AddForce (new Vector2(wallJumpForce, jumpForce));
			anim.SetBool ("WallJump", true);
			anim.SetBool ("Wall", false);
			StartCoroutine (WallJumpFalse());
			anim.SetBool ("Ground", false);
			ceilJump = false;
			justWallJumped = true;
			StartRun ();
			playSound("jump");
			Flip ();
		} else {
			if (onBreakable && Physics2D.OverlapCircle (transform.position, 0.35f, whatIsBreakable) != null) {
                Physics2D.OverlapCircle (transform.position, 0.35f, whatIsBreakable).transform.parent.gameObject.GetComponent<Breakable> ().GoBreak ();
			}
            // Jumping while already falling (y below -0.1) adds bonusJump to make up for the
            // downward speed.
            if (GetComponent<Rigidbody2D>().velocity.y < -0.1f)
            {
				GetComponent<Rigidbody2D>().AddForce(new Vector2(0, jumpForce + bonusJump));
			} else {
				GetComponent<Rigidbody2D>().AddForce(new Vector2(0, jumpForce));
			}
            
			playSound ("jump");
		}
	}
    private float _alpha = 1;
	private IEnumerator CoolDownFlip(){					//Attente avant qu'un nouveau flip ne soit détecté
		yield return new WaitForSeconds (0.2f);
		isFlip = false;
		FlipWall1 = false;
	}

	private IEnumerator HideBouche(float waitvalue){
		yield return new WaitForSeconds (waitvalue);
		animBouche.transform.localPosition = new Vector3 (0, 0, 5);
	}

	private IEnumerator WallJumpFalse(){
		yield return new WaitForSeconds(0.1f);
		anim.SetBool ("WallJump", false);
		justWallJumped = false;
	}

	private void WaitForMilliSeconds(float ms)
	{
		float startTime = 0;
		float endTime = 0;

		ms = ms / 1000f;
		startTime = Time.time;
		endTime = startTime;

		for (int i = 0; i < 10; i++)
		{
			endTime = Time.time;
		}
	}

	private IEnumerator DestroyFantomes(GameObject fantome){
		yield return new WaitForSeconds(0.5f);
		Destroy (fantome);
	}

	//Character disappearing on key Enter or throughing trigger end
	private IEnumerator CharaDisappear(){
		if (gameControllerScript.getCharaIsDead ()) {
            if (!_vilbel)
            {
                anim.SetBool("Mort", true);
            }
            yield return new WaitForSeconds (0.1f);
		} else {
			gameControllerScript.setExitIsTouched (false);
			//Rapetisse
			for (int i = 0; i < 50; i++) {
				transform.position = Vector3.Lerp (transform.position, new Vector3 (GameObject.FindGameObjectWithTag ("Zone_Exit").transform.position.x, GameObject.FindGameObjectWithTag ("Zone_Exit").transform.position.y, transform.position.z), 0.05f);
				GetComponent<Rigidbody2D> ().gravityScale = 0;
				GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, 0);
				transform.Rotate (Vector3.forward * i * 2);
				transform.localScale = new Vector3 (transform.localScale.x * 0.99f, transform.localScale.y * 0.99f, 1);
				yield return new WaitForSeconds (waitEnd);
			}
			transform.position = new Vector3 (-999, 999);
			isEnded = false;
			SwitchController.RemoveSwitch ("hideBouche");
			if (Camera.main.GetComponent<AudioListener> () != null) {
				Camera.main.GetComponent<AudioListener> ().enabled = true;
			}
			Destroy (gameObject);
		}
	}

	//Attach to ceiling
	private IEnumerator AttachToCeiling(){
		isAttach = true;
		GetComponent<Rigidbody2D> ().AddForce (new Vector2(0,5));
		while (ceiled && !ceilJump && !isEnded && !catapulted && !justCatapulted && !grounded) {
			if (!grounded && !catapulted) {
				GetComponent<Rigidbody2D> ().velocity = new Vector2 (GetComponent<Rigidbody2D> ().velocity.x, 2f);
			}
			GetComponent<Rigidbody2D> ().gravityScale = 0;
			if (!grounded && !GameController.echap) {
				if (!_vilbel) {
					playSound ("ceiling hang");
				}
			}
			yield return new WaitForSeconds(0);
		}
		// When the hero was running and was not catapulted, it leaves the ceiling with full
		// horizontal speed and no vertical speed.
		if (!catapulted && !catapultedCeil && !depart && isGone) {
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (speedDirection * maxSpeed, 0);
		}
		GetComponent<Rigidbody2D> ().gravityScale = 1;
		if (!_vilbel) {
			stopSound ("ceiling hang");
		}
		isAttach = false;
	}

	/// <summary>
	/// Only the gameplay side: it turns collisions with layer 16 on or off and restarts the 5 s
	/// timer. The look is handled by DisplayInvicible.
	/// </summary>
	public void StartInvicible(bool value) 
	{
		_timeInvincible = 0.0f;
		_invincible = value;
		Physics2D.IgnoreLayerCollision(this.gameObject.layer, 16, value);
	}

	public void DisplayInvicible(bool value)
	{
		//Booléen
		_looksInvincible = value;
		//Aimation UI
		anim.SetBool ("Invincible",value);

		//Effets visibles
		if (value) {
			if (_bigLight != null)
			{
				_bigLight.GetComponent<Light>().intensity = 8f;
			}
			_particleInvincible.GetComponent<ParticleSystem>().Play();
		} else {
			if (_bigLight != null)
			{
				_bigLight.GetComponent<Light>().intensity = 0f;
			}
			_particleInvincible.GetComponent<ParticleSystem>().Stop();
		}
		Camera.main.GetComponent<TransitionCamera>().TransitionFadeIn(0.1f, false, 1);
		Camera.main.GetComponent<TransitionCamera>().TransitionFadeIn(0.1f, true, 1);
		//Eteindre lumière
		GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length-2].GetComponent<Animator>().SetInteger("NumAnim", 1);	
	}

	//Flat 
	private IEnumerator Flatten(float value) {
		flat = true;
		yield return new WaitForSeconds (value);
		flat = false;
	}

	//Flip
	public void Flip(){

		speedDirection *= -1;
		facingRight = !facingRight;
			Vector3 theScale = transform.localScale;
			theScale.x *= -1;
			transform.localScale = theScale;
	}

	public void FlipImage(Transform t){
		Vector3 theScale = t.localScale;
		theScale.x *= -1;
		t.localScale = theScale;
	}

	//Arrêter la course
	public void StopRun() {
		if (anim != null) {
			anim.SetFloat ("Speed", 0f);
		}
		if (!isEnded) {
			GetComponent<Rigidbody2D> ().velocity = new Vector2 (0, GetComponent<Rigidbody2D> ().velocity.y);
		}
			isGone = false;
	}

	//Scénario
	public void MoveCharacter(int sens = 1, float speed = 50, bool move = false){
		if (move) {
			
			immobile = false;
			if ((sens == -1 && transform.localScale.x == 1) || (sens == 1 && transform.localScale.x == -1)) {
				Flip ();
			}
			speedDirection = sens;
			speedGround = speed;
			if (isAttach && !grounded) {
				maxSpeed = speedCeiling;
			} else {
				maxSpeed = speedGround;
			}
		} else if (sens == -1) {
			Flip ();
		}
		Depart ();
		StartRun ();
	}

	//Démarrer la course
	public void StartRun(){

		isGone = true;
		anim.SetBool ("Depart", true);
		anim.SetFloat ("Speed", 1f);
	}

	//Allumer la lumière grâce à un pickup
	public void Lighten(){
		if (_bigLight != null)
		{
			_bigLight.GetComponent<Light>().intensity = 8f;
			// _timeLight must be above zero before this call, or the fade step divides by zero.
			_valueLight = 0.16f / (0.2f*_timeLight);
			_timeChangeLight = 0;
			_lighten = true;
			_decreaseLight = false;
		}
	}

	private void DecreaseLight()
	{
		_lighten = false;
		_timeChangeLight = 0;
		_decreaseLight = true;
	}

	//Collider Tag Object
	void OnTriggerStay2D(Collider2D other){
		if (other.tag == "Object") {
			// If the hero has not moved more than 0.001 since the previous step inside an Object
			// trigger, it is stuck and turns around.
			if (CheckPosition (transform.position, posTemp)) {
				Flip ();
			}
			posTemp = transform.position;
		}
	}

	//Collider Tag Object
	void OnTriggerEnter2D(Collider2D other){
		if (other.tag == "Obstacles" && grounded) {
			Flip ();
		}

		if (other.tag == "Walls") {
			touchingMoving = true;
		}

		//Traverser les grilles
		if (other.gameObject.tag == "Grille" && other.isTrigger)
		{
			_throughGrid = true;
		}
	}
	//Collider Tag Object
	void OnTriggerExit2D(Collider2D other){
		if (other.tag == "Walls") {
			touchingMoving = false;
		}

		//Traverser les grilles
		if (other.gameObject.tag == "Grille" && other.isTrigger)
		{
			_throughGrid = false;
		}
	}

	private bool CheckPosition(Vector3 object1, Vector3 object2){
		if (object1.x > object2.x-0.001f && object1.x < object2.x+0.001f && object1.y > object2.y-0.001f && object1.y < object2.y+0.001f) {
			return true;
		} else {
			return false;
		}
	}

	//Lancer un son
	public void playSound(string value){
		soundScript.PlaySound (value,-1, 0);
	}

	//Arrêter un son
	public void stopSound(string value){
		soundScript.StopSound (value, 0);
	}

	//Accesseurs et mutateurs

	public bool getIsGone() {
		return isGone;
	}

	public void setIsGone(bool value) {
		isGone = value;
	}

	public void SetDepart(bool value) {
		depart = value;
	}

	public bool getControlOK() {
		return controlOK;
	}

	public void setControlOK(bool value) {
		controlOK = value;
	}

	public bool getIsEnded() {
		return isEnded;
	}

	public void setIsEnded(bool value) {
		isEnded = value;
	}

	public bool getIsGrounded() {
		return grounded;
	}

	public bool getIsCeiled() {
		return ceiled;
	}

	public int getSpeedDirection() {
		return speedDirection;
	}

	public void setSpeedDirection(int value) {
		speedDirection = value;
	}

	public bool getIsTraversing() {
		return isTraversing;
	}

	public void setIsTraversing(bool value) {
		isTraversing = value;
	}

	public bool GetIsAttach() {
		return isAttach;
	}

	public bool getRotationBackDash() {
		return rotationBackDash;
	}

	public bool GetBackdash() {
		return backdash;
	}

	public Transform GetGroundCheck() {
		return groundCheck;
	}

	/// <summary>
	/// Child 1 must carry the Animator that drives the mouth.
	/// </summary>
	public void setBouche(int value){
		if (gameObject != null) {
			if (value == 1) {
				GetComponentsInChildren<Transform> () [1].GetComponent<Animator> ().SetBool ("IsDialog", true);
			} else {
				GetComponentsInChildren<Transform> () [1].GetComponent<Animator> ().SetBool ("IsDialog", false);
			}
		}
	}

	public void NextAction(int numCutscene){
		StartCoroutine (GameObject.Find ("Manager_" + numCutscene).GetComponent<CinematicManager> ().WaitPause (0, "Character", false));
	}

	public void DialogueDos(int value){
		if (value == 1) {
			anim.SetInteger ("NumAnimScenario", 1);
		}
	}

	public void SetCrushed(bool value) {
		crushDetected = value;
	}

	public GameController GetGameControllerScript() {
		return gameControllerScript;
	}

	public SoundScript GetSoundScript() {
		return soundScript;
	}

	public void SetImmobile(bool value) {
		immobile = value;
	}

	public void SetSpeedGround(float value) {
		speedGround = value;
	}

	public bool GetInvincible() {
		return _invincible;
	}

	public bool GetLooksInvincible() {
		return _looksInvincible;
	}

	public bool GetIsPicking() {
		return _isPicking;
	}

	public void SetIsPicking(bool value) {
		_isPicking = value;
	}

	public void SetTimeLight(float value) {
		_timeLight = value;
	}

	public void SetHiding(bool value) {
		_hiding = value;
	}

	public bool GetHiding() {
		return _hiding;
	}

    public bool GetDash() {
        return _justDashed;
    }
}
