/*
 * Serializable root that pairs a Version string with a Questions list, which starts empty.
 */
using System.Collections.Generic;

[System.Serializable]
public class QuestionList {

    public string Version;
    public List<Question> Questions = new List<Question>();
}
