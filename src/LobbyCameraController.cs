using UnityEngine;

public class LobbyCameraController : MonoBehaviour {

    private float LOBBY_CAMERA_INIT_ANGLE = 140f;
    private float LOBBY_CAMERA_ANGLE_RANGE = 70f;

    /// <summary>
    /// The lobby UI scroll bar.
    /// </summary>
    public UIScrollBar lobbyUIScrollBar { get; set; }
    /// <summary>
    /// The lobby UI scroll view.
    /// </summary>
    public UIScrollView lobbyUIScrollView { get; set; }

    // Use this for initialization
    public void Start () {
	}
	
	// Update is called once per frame
	public void Update () {
	    if (lobbyUIScrollView != null && lobbyUIScrollView.isDragging)
	    {
	        var value = lobbyUIScrollBar.value;
	        var angle = camera.transform.rotation.eulerAngles;
	        // Scroll value maps linearly to yaw: 0 gives 140 degrees, 0.5 gives 175, 1 gives 210.
	        // Pitch and roll keep their current values.
	        angle.y = LOBBY_CAMERA_INIT_ANGLE + value*LOBBY_CAMERA_ANGLE_RANGE;
	        var quaternion = Quaternion.Euler(angle);
            camera.transform.rotation = quaternion;
	    }
	}
}
