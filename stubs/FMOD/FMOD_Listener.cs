// Stand-in for the FMOD Studio legacy Unity integration's FMOD_Listener: the active listener and the bank-loaded flag; no banks are read.
using UnityEngine;

public class FMOD_Listener : MonoBehaviour
{
    public static FMOD_Listener sListener;
    public static bool banksLoaded;

    void OnEnable()
    {
        sListener = this;
    }

    void OnDisable()
    {
        if (sListener == this)
            sListener = null;
    }

    public void LoadBanks()
    {
        // Makes sure the Studio system exists, as loading banks into it would.
        FMOD_StudioSystem system = FMOD_StudioSystem.instance;
        banksLoaded = system != null;
    }
}
