/*
 * Serializable question holding its id, text, CorrectOption number and Options, with Options
 * starting as an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Question {

    public int QuestionId;
    public string QuestionText;
    public int CorrectOption;
    public List<Option> Options = new List<Option>();

}
