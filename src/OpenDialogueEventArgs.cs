using UnityEngine;

/// <summary>
/// Sent with the "OnOpenDialogue3D" message: who speaks, where the bubble hangs and what it says.
/// </summary>
public class OpenDialogueEventArgs
{
    public enum TextType
    {
        /// <summary>text is a dialogue id looked up in the dialogue config.</summary>
        DialogueID,
        Config = DialogueID,
        PlainText,
        RichText,
    }

    public GameObject go;
    public Transform target;
    public string text;
    public TextType textType;

    public bool isValid
    {
        get { return go != null && target != null; }
    }
}
