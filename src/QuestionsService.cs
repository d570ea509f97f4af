/*
 * Loads the Questions text resource as JSON into a static QuestionList and returns random entries
 * from it, so ReadData must run before GetRandomQuestion.
 */
using UnityEngine;

public static class QuestionsService
{
    static QuestionList QuestionList { get; set; }

    public static void ReadData()
    {
        string jsonText = Resources.Load<TextAsset>("Questions").text;
        QuestionList = JsonUtility.FromJson<QuestionList>(jsonText);          
    }

    public static Question GetRandomQuestion()
    {
        int _rand = Random.Range(0, QuestionList.Questions.Count);
        return QuestionList.Questions[_rand];
    }
}
