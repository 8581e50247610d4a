using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Board of the Brain's quiz: while the player answers, it shows the question asked (its text
/// "brain_<n>_question" holds the choices), and it counts the questions shown.
/// </summary>
public class QuestionController : MonoBehaviour {

	public Canvas _canvasQuestion;

	private int _nbQuestions;

	public int GetNbQuestions () {
		return _nbQuestions;
	}

	public void DisplayQuestion (int numQuestion) {
		_nbQuestions++;
		_canvasQuestion.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("brain_" + numQuestion.ToString() + "_question");
		_canvasQuestion.enabled = true;
	}

	public void CleanQuestion () {
		_canvasQuestion.GetComponentInChildren<Text>().text = string.Empty;
		_canvasQuestion.enabled = false;
	}
}
