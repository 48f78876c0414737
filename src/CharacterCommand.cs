using System;

/// <summary>
/// A named command a character sends to its superior or to its subordinates
/// (Character.SendCharacterCommand); they react through onCharacterCommand.
/// </summary>
[Serializable]
public class CharacterCommand
{
    public enum Target
    {
        Superior,
        Subordinates,
    }

    public string command;
    public Target target = Target.Superior;

    /// <summary>
    /// An empty command is never sent.
    /// </summary>
    public bool IsValid
    {
        get { return !string.IsNullOrEmpty(command); }
    }
}
