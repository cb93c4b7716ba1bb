/*
 * ScriptableObject asset, created from the asset menu, that holds a quiz's questions, each with
 * its list of answer strings, plus pools of intro, correct, incorrect, win and lose lines.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class SpeakeasyQuestions : ScriptableObject {

    public List<Question> Questions = new List<Question>();

    public List<string> IntroText = new List<string>();
    public List<string> CorrectResponses = new List<string>();
    public List<string> IncorrectResponses = new List<string>();

    public List<string> WinResponses = new List<string>();
    public List<string> LoseResponses = new List<string>();

    [System.Serializable]
    public class Question {
        public string Text;
        public List<string> Answers = new List<string>();
    }
}
