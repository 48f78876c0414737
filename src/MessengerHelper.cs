/*
 * Keeps its game object alive across scene loads; its disable and destroy hooks do nothing.
 */
using UnityEngine;

public sealed class MessengerHelper : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void OnDisable()
    {
    }

    public void OnDestroy()
    {
    }
}
