/*
 * Plays a named UI effect on uiObject when a lifecycle callback matches startCondition, and stops
 * the stored instance when one matches stopCondition. With OnEvent as the start condition, the
 * component listens for eventName from Awake until OnDestroy, and Play runs on each broadcast.
 * Every lifecycle hook goes through Check, which tries to play before it tries to stop.
 */
using UnityEngine;

public class UIPlayFX : MonoBehaviour
{
    public enum Conditon
    {
        None,
        OnEnable,
        OnDisable,
        OnStart,
        OnDestroy,
        OnEvent
    }

    public string fxName;
    public GameObject uiObject;
    public bool follow;
    public string eventName;
    public float fxDepth = 10.0f;
    public Conditon startCondition = Conditon.OnEnable;
    public Conditon stopCondition = Conditon.OnDisable;

    private GameObject fxInstance;
    private Plane fxPlane;

    void Awake()
    {
        if (uiObject == null)
        {
            uiObject = gameObject;
        }

        // This plane faces back along z and passes through z = fxDepth (10 by default); every play
        // call receives it.
        fxPlane = new Plane(Vector3.back, Vector3.forward*fxDepth);

        if (startCondition == Conditon.OnEvent)
        {
            Messenger.AddListener(eventName, Play);
        }
    }

    void OnDestroy()
    {
        if (startCondition == Conditon.OnEvent)
        {
            Messenger.RemoveListener(eventName, Play);
        }

        Check(Conditon.OnDestroy);
    }

    void OnEnable()
    {
        Check(Conditon.OnEnable);
    }

    void OnDisable()
    {
        Check(Conditon.OnDisable);
    }

    private void Start()
    {
        Check(Conditon.OnStart);
    }

    private void Check(Conditon con)
    {
        PlayIf(con);
        StopIf(con);
    }

    private void PlayIf(Conditon con)
    {
        if (con == startCondition && !string.IsNullOrEmpty(fxName))
        {
            // The instance comes back through this callback. Stop and StopIf act only on the last
            // instance stored, and stopping does not clear it.
            UIUtils.PlayUIFX(fxName, fxPlane, uiObject, follow, (instance) => { fxInstance = instance; });
        }
    }

    private void StopIf(Conditon con)
    {
        if (con == stopCondition &&
            fxInstance != null)
        {
            UIUtils.StopUIFX(fxInstance);
        }
    }

    /// <summary>
    /// Ignores startCondition, so the event listener or other code can call it directly.
    /// </summary>
    public void Play()
    {
        if (!string.IsNullOrEmpty(fxName))
        {
            UIUtils.PlayUIFX(fxName, fxPlane, uiObject, follow, (instance) => { fxInstance = instance; });
        }
    }

    public void Stop()
    {
        if (fxInstance != null)
        {
            UIUtils.StopUIFX(fxInstance);
        }
    }
}
