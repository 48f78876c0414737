using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lobby scene's glue between Lua and the scene: building name labels, the lobby camera's
/// yaw, and the lobby's event triggers, which Lua handles through enterTrigger.
/// </summary>
public class LobbyManager
{
    public delegate void EnterTriggerDelegate(int triggerID, int playerID);

    public static EnterTriggerDelegate enterTrigger;

    /// <summary>
    /// Camera yaw at scroll value 0, and the yaw added at scroll value 1.
    /// </summary>
    public static float LOBBY_CAMERA_INIT_ANGLE = 140f;
    public static float LOBBY_CAMERA_ANGLE_RANGE = 70f;

    /// <summary>
    /// Each lobby building and the pivot its name label follows, as the buildings announce them
    /// ("OnAddBuildingHudText") between Init and Clear. UILobby makes the labels from it.
    /// </summary>
    public static Dictionary<GameObject, Transform> lobbyBuildingHudTexts = new Dictionary<GameObject, Transform>();

    private static Transform lobbyCamera;
    private static bool listening;

    /// <summary>
    /// A player entered one of the lobby's event triggers.
    /// </summary>
    public static void EnterTrigger(int triggerID, int playerID)
    {
        if (enterTrigger != null)
        {
            enterTrigger(triggerID, playerID);
        }
    }

    public static void Init()
    {
        if (!listening)
        {
            Messenger.AddListener<GameObject, Transform>("OnAddBuildingHudText", OnAddBuildingHudText);
            listening = true;
        }
    }

    public static void Clear()
    {
        if (listening)
        {
            Messenger.RemoveListener<GameObject, Transform>("OnAddBuildingHudText", OnAddBuildingHudText);
            listening = false;
        }
        lobbyBuildingHudTexts.Clear();
        lobbyCamera = null;
    }

    private static void OnAddBuildingHudText(GameObject building, Transform pivot)
    {
        if (building != null)
        {
            lobbyBuildingHudTexts[building] = pivot;
        }
    }

    /// <summary>
    /// Makes camera the lobby camera and turns it to the initial yaw; pitch and roll are kept.
    /// </summary>
    public static void RotateLobbyCamera(Transform camera)
    {
        lobbyCamera = camera;
        SetYaw(camera, LOBBY_CAMERA_INIT_ANGLE);
    }

    /// <summary>
    /// Turns the lobby camera (the main camera when none was set) to the yaw for a scroll value
    /// from 0 to 1.
    /// </summary>
    public static void RotateLobbySceneCamera(float value)
    {
        Transform camera = lobbyCamera;
        if (camera == null && Camera.main != null)
        {
            camera = Camera.main.transform;
        }
        SetYaw(camera, LOBBY_CAMERA_INIT_ANGLE + value * LOBBY_CAMERA_ANGLE_RANGE);
    }

    /// <summary>
    /// Lets dragging the lobby UI's scroll view (under scrollView) turn camera: the camera gets a
    /// LobbyCameraController that follows the scroll bar while the view is dragged.
    /// </summary>
    public static void ScrollLobby(Transform scrollView, Transform camera)
    {
        if (scrollView == null || camera == null)
        {
            return;
        }

        lobbyCamera = camera;
        LobbyCameraController controller = camera.gameObject.AddComponentSafe<LobbyCameraController>();
        controller.lobbyUIScrollView = scrollView.GetComponentInChildren<UIScrollView>();
        controller.lobbyUIScrollBar = scrollView.GetComponentInChildren<UIScrollBar>();
    }

    private static void SetYaw(Transform tr, float yaw)
    {
        if (tr == null)
        {
            return;
        }

        Vector3 angles = tr.rotation.eulerAngles;
        angles.y = yaw;
        tr.rotation = Quaternion.Euler(angles);
    }
}
