/*
 * Serializable record of a character's chosen appearance parts and four weapon slots.
 */
using System;

[Serializable]
public class CustomizationConfig
{
    public string head;
    public string body;
    public string face;
    public string ornament;
    public string[] weapons = new string[4];
}
