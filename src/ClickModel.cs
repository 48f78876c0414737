/*
 * Casts a ray on mouse press and release. If a press hits this object, it broadcasts
 * "On3DObjectPressed" and tints the object yellow. Any release restores the original color, and
 * broadcasts "On3DObjectClicked" if the ray hits this object again. An NGUI drag cancels NGUI's
 * click notification for the current touch.
 */
using UnityEngine;
using LuaInterface;

public class ClickModel : MonoBehaviour
{
    Color origColor;

    void OnClick()
    {
        Debug.Log("----------- ClickModel");
    }

    void OnDrag(Vector2 delta)
    {
        // NGUI sends no OnClick for a touch that dragged.
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
    }

    void Awake()
    {
        // The starting material color is cached so that the release can undo the yellow tint.
        origColor = gameObject.renderer.material.color;
    }

    void Update()
    {
        // Mouse input is ignored entirely while NGUI reports a drag.
        if (UICamera.isDragging)
        {
            Debug.Log("----ClickModel update");
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Camera cam = SceneManager.GetCamera();
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit,Mathf.Infinity))
                {
                    GameObject go = hit.collider.gameObject;
                    // Only the first collider the ray hits counts, so any object in front blocks
                    // the press.
                    if (go.GetInstanceID() == gameObject.GetInstanceID())
                    {
                        Messenger.Broadcast<GameObject>("On3DObjectPressed", gameObject);
                        gameObject.renderer.material.color = Color.yellow;
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            Camera cam = SceneManager.GetCamera();
            if (cam != null)
            {
                // The color is restored on every release, even one away from the object.
                gameObject.renderer.material.color = origColor;
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit,Mathf.Infinity))
                {
                    GameObject go = hit.collider.gameObject;
                    if (go.GetInstanceID() == gameObject.GetInstanceID())
                    {
                        Messenger.Broadcast<GameObject>("On3DObjectClicked", gameObject);
                    }
                }
            }
        }
    }
}
