/*
 * Keeps this object turned toward the main camera every frame, so its forward axis points at the
 * camera's position.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    public Camera cameraToLookAt;

    // Use this for initialization
    void Start()
    {
        cameraToLookAt = Camera.main;
        // Camera.main is null when no enabled camera is tagged MainCamera, and Update then skips
        // turning.
        if (cameraToLookAt != null)
        {
            Debug.Log(string.Format("{0} attach camera success!", name));
        }
        else
        {
            Debug.LogWarning(string.Format("{0} not attach camera!", name));
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (cameraToLookAt == null)
        {
            return;
        }
        transform.LookAt(cameraToLookAt.transform.position);
    }
}
