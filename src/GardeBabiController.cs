using UnityEngine;
using System.Collections;
using SmartLocalization;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;// Nécessaire pour utiliser du texte dans le jeu sous forme de UI

/// <summary>
///La garde de Babi donne des informations aux joueurs et contrôle le bon déroulement du jeu
/// </summary>
public class GardeBabiController : MonoBehaviour
{

    /// <summary>
    /// Index of the current line; key 10 is the last line, after which the guard itself moves away
    /// instead of the player.
    /// </summary>
    public int _key;
    private string _content = string.Empty;
    private GameObject target;
    public Canvas _canvasBulle;
    private bool _bulle;
    private bool _hasExited = true;
    private GameObject character;
    public GameObject _babiGarde;

    void Start()
    {
        // Index 3 depends on the child order returned by GetComponentsInChildren, which includes
        // the guard's own transform at index 0; reordering the hierarchy moves the bubble anchor.
        target = _babiGarde.GetComponentsInChildren<Transform>()[3].gameObject;
        _content = LanguageManager.Instance.GetTextValue("4_RepliqueGarde_" + _key);
        character = Bibliotheque.bibliotheque["character"];
    }

    void Update()
    {

        if (_bulle)
        {
            // Only read once EnableSkip has set _bulle, so the press that ended the previous line
            // cannot skip this one.
            if (InputManager.instance.jumpKey || InputManager.instance.validateKey)
            {
                _canvasBulle.enabled = false;
                _bulle = false;
                // Colliders stay off until CooldownGarde turns them back on, so the player cannot
                // retrigger the same line while being moved.
                foreach (Collider2D iColl in GetComponents<Collider2D>())
                {
                    iColl.enabled = false;
                }
                if (_key == 10)
                {
                    // Last line: the guard is moved aside and never re-enables its colliders, so
                    // it does not trigger again.
                    Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<MoveCharacter>().Move(_babiGarde, "", 10, -1, false, 0, 0);
                    character.GetComponent<CharacterControllerScript>().controlOK = true;
                }
                else
                {
                    StartCoroutine(CooldownGarde());
                    // Incremented after the bubble closes; SetContent reads the new key on the
                    // next trigger.
                    _key++;
                    Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<MoveCharacter>().Move(character, "", 5.3f, -1, false, 0, 0);
                }


            }


        }

    }


    IEnumerator CooldownGarde()
    {
        yield return new WaitForSeconds(0.2f);
        foreach (Collider2D iColl in GetComponents<Collider2D>())
        {
            iColl.enabled = true;
        }
        character.GetComponent<CharacterControllerScript>().controlOK = true;
    }

    /// <summary>
    /// Appelle la première réplique de la garde
    /// </summary>
    void LaunchBulle()
    {
        // Child index 1 holds the mouth Animator; WaitBouche resets NumBouche to 0 after the given
        // delay.
        _babiGarde.transform.GetComponentsInChildren<Transform>()[1].GetComponent<Animator>().SetInteger("NumBouche", 1);//Appelle l'animation d'ouverture de Bouche
        SetContent();
        StartCoroutine(WaitBouche(1f));
        SoundScript.instance.PlaySound("bulles", -1f, 0f);
        _canvasBulle.GetComponentInChildren<Text>().text = _content;
        // Bubble is placed 5 units toward the camera on z so it renders in front of the guard.
        _canvasBulle.transform.position = new Vector3(target.transform.position.x, target.transform.position.y, target.transform.position.z - 5f);
        _canvasBulle.enabled = true;
        StartCoroutine(EnableSkip());
    }

    /// <summary>
    /// Attend avant de laisser la possibilité au jouer de passer d'une réplique à la suivante afin d'éviter les sauts à cause de l'appuie prolongé sur les touches
    /// </summary>
    IEnumerator EnableSkip()
    {
        yield return new WaitForSeconds(0.2f);
        _bulle = true;
    }

    /// <summary>
    /// Cooldown de l'animation d'ouverture de la bouche et de sa fermeture
    /// </summary>
    /// <param name="valueWait">Temps d'ouverture de la bouche</param>
    IEnumerator WaitBouche(float valueWait)
    {
        yield return new WaitForSeconds(valueWait);
        _babiGarde.transform.GetComponentsInChildren<Transform>()[1].GetComponent<Animator>().SetInteger("NumBouche", 0);//Appelle l'animation de fermeture de Bouche
    }

    void SetContent()
    {

        _content = LanguageManager.Instance.GetTextValue("4_RepliqueGarde_" + _key);

    }



    /// <summary>
    /// Only the player's trigger collider starts a line; its solid collider is ignored.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player" && other.isTrigger)
        {
            character.GetComponent<CharacterControllerScript>().controlOK = false;
            LaunchBulle();

        }

    }





}
