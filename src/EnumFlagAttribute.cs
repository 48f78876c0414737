using UnityEngine;

/// <summary>
/// Marks an enum field that the inspector edits as a mask of flags.
/// </summary>
public class EnumFlagAttribute : PropertyAttribute
{
}
