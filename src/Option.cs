/*
 * Serializable record pairing an integer OptionId with the text shown for that choice.
 */
using UnityEngine; 

[System.Serializable] 
public class Option { 

    public int OptionId;
    public string OptionText;
    
}
