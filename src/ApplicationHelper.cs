using UnityEngine;

/// <summary>
/// Leaves the game (the launcher's exit paths).
/// </summary>
public static class ApplicationHelper
{
    public static void Quit()
    {
        DebugEx.Log("Application quit requested.");
        Application.Quit();
    }
}
