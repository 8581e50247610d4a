using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class DialogBrain : MonoBehaviour {

	/// <summary>
	/// Quiz dialogue that cycles through four steps: intro, question, comment on answer, comment on
	/// a miss.
	/// </summary>
	public Canvas _canvasBulle;
	public GameObject _restart;
	public GameObject _restart2;
	public GameObject _startFin;

	private GameObject target;
	private GameObject bulle;
	private string _content;
	private int _type;
	private int _cptQ;
	private int _numQuestionChosen;
	private int _nbMaxQ = 10;
	private int _score;

	private bool _canPass;
	private bool _firstQuestion = true;
	private bool _questionOK;
	private bool _lastQuestionOK;

	public List<int> listanswers;
	public List<int> listquestions;
	public List<int> listcomments;
	public List<int> listTemp;

	// Use this for initialization
	void Start () 
	{
		// Index 3 in the depth-first list of this transform and its descendants is the bubble
		// anchor; the last entry holds the mouth Animator.
		target = transform.GetComponentsInChildren<Transform>()[3].gameObject;
		bulle = _canvasBulle.GetComponentsInChildren<Transform>()[1].gameObject;

		listanswers = new List<int>(0);
		listquestions = new List<int>(0);
		listcomments = new List<int>(0);
		listTemp = new List<int>(0);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Input advances the dialogue only after the first line has been shown and while a bubble
		// is active.
		if(!_firstQuestion && _questionOK)
		{
			if(InputManager.instance.validateKey || InputManager.instance.jumpKey)
			{
				if(_canPass)
				{
					ChooseContent(_type);
				}
				else
				{
					// At a step that cannot continue, type 3 offers a restart; type 0 ends the run
					// once more than 5 questions are done.
					if(_type == 3)
					{
						_restart.SetActive(true);
					}
					if(_type == 0)
					{
						//S'il a déja fait une question, alors il attendera la fin des 5 questions. sinon il va recommencer le niveau
						if(GameObject.Find("QuestionController").GetComponent<QuestionController>().GetNbQuestions() > 5)
						{
							Destroy(Bibliotheque.bibliotheque["character"].gameObject);
						}
						else
						{
							_restart2.SetActive(true);
						}
					}
					_questionOK = false;
					_canvasBulle.enabled = false;
				}
			}
		}
	}

	//Lance la bulle
	void LaunchBulle()
	{
		//Animation de la bouche
		transform.GetComponentsInChildren<Transform>()[transform.GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>().SetInteger("Expression",1);
		StartCoroutine(WaitBouche(1));

		Vector3 scaleParent = transform.localScale;

		SoundScript.instance.PlaySound("bulles", -1, 0);
		_canvasBulle.GetComponentInChildren<Text>().text = _content;
		_canvasBulle.transform.position = new Vector3(target.transform.position.x,target.transform.position.y,target.transform.position.z - 5);
		_canvasBulle.enabled = true;
	}

	//Attendre pour animation bouche (fini de parler)
	IEnumerator WaitBouche(float valueWait)
	{
		yield return new WaitForSeconds(valueWait);
		transform.GetComponentsInChildren<Transform>()[transform.GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>().SetInteger("Expression",0);
	}

	//Choix du type de réponse/question
	public void ChooseContent(int typeContent, int numAnswer = 0)
	{
		_questionOK = true;
		switch (typeContent)
		{
			//toute première question
			case 0:
			// Only the first ever call shows the opening line; later type 0 calls announce the
			// next or the last question.
			if(_firstQuestion)
			{
				_content = LanguageManager.Instance.GetTextValue("brain_firstQuestion");
				_firstQuestion = false;
			}
			//Question normale
			else
			{
				//Si la question est la 5eme, il met un texte spécifique
				if(GameObject.Find("QuestionController").GetComponent<QuestionController>().GetNbQuestions() > 4)
				{
					_content = LanguageManager.Instance.GetTextValue("brain_lastQuestion");
				}
				else
				{
					_content = LanguageManager.Instance.GetTextValue("brain_nextQuestion");
				}
			}
			_canPass = true;
			break;

			//Question
			case 1:
			int randQuestion;
			// Draws from 1 to _nbMaxQ until an unused number appears. listTemp holds each distinct
			// draw, so once all 10 are seen the loop ends and may reuse a number.
			do
			{
				randQuestion = Random.Range(1,_nbMaxQ + 1);

				//Ajout de la question n'apparaissant pas dans la liste temp
				if(!listTemp.Contains(randQuestion))
				{
					listTemp.Add(randQuestion);
				}
			}while(listquestions.Contains(randQuestion) && listTemp.Count < _nbMaxQ);

			//Sup question
			if(!listquestions.Contains(randQuestion))
				{
					listquestions.Add(randQuestion);
				}

			_numQuestionChosen = randQuestion;
			_content = LanguageManager.Instance.GetTextValue("brain_" + randQuestion.ToString() + "_question");
			_canPass = true;
			break;

			//Commentaire qd le joueur rep une question
			case 2:
			int randComment;
			do
			{
				randComment = Random.Range(1,_nbMaxQ + 1);

				//Ajout de la question n'apparaissant pas dans la liste temp
				if(!listTemp.Contains(randComment))
				{
					listTemp.Add(randComment);
				}
			}while(listcomments.Contains(randComment) && listTemp.Count < _nbMaxQ);

			//Sup question
			if(!listcomments.Contains(randComment))
				{
					listcomments.Add(randComment);
				}

			_content = LanguageManager.Instance.GetTextValue("BrainComment_q_" + randComment.ToString());
			_canPass = false;
			GameObject.Find("QuestionController").GetComponent<QuestionController>().DisplayQuestion(_numQuestionChosen);
			break;

			//Commentaire qd le joueur rater question
			case 3:
			int randAnswer;
			do
			{
				randAnswer = Random.Range(1,_nbMaxQ + 1);

				//Ajout de la question n'apparaissant pas dans la liste temp
				if(!listTemp.Contains(randAnswer))
				{
					listTemp.Add(randAnswer);
				}
			}while(listanswers.Contains(randAnswer) && listTemp.Count < _nbMaxQ);

			//Sup question
			if(!listanswers.Contains(randAnswer))
				{
					listanswers.Add(randAnswer);
				}

			//S'il a terminé le niveau
			if(GameObject.Find("QuestionController").GetComponent<QuestionController>().GetNbQuestions() > 5)
			{
				_startFin.SetActive(true);
				_questionOK = false;
				return;
			}
			else
			{
				_content = LanguageManager.Instance.GetTextValue("BrainComment_a_" + randAnswer.ToString());
				_canPass = false;
				GameObject.Find("QuestionController").GetComponent<QuestionController>().CleanQuestion();
			}
			break;
		}
		// Emptied after every step, so each draw starts afresh.
		listTemp.Clear();
		LaunchBulle();
		// Cycles 0, 1, 2, 3, then back to 0.
		_type ++;
		if(_type > 3)
		{
			_type = 0;
		}
	}
}
