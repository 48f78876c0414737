/*
 * Spawns an effect prefab under the main game camera once that camera exists. Update retries each
 * frame until fxObject and the camera are both available. It then builds a Root object named after
 * the prefab, nests the clone in it and parents the root to the camera; the non-null root stops
 * any further spawns.
 */
using UnityEngine;

public class CameraFXLoader : MonoBehaviour
{
    public GameObject fxObject;
    public Vector3 localPosition;
    public Vector3 localRotation;

    private Transform root;

    void Update()
    {
        if (root != null)
        {
            return;
        }

        if (fxObject == null)
        {
            return;
        }

        Camera cam = Singleton<GameMainCamera>.Instance.camera;
        if (cam == null)
        {
            return;
        }

        GameObject go = (GameObject)Object.Instantiate(fxObject);
        root = new GameObject(fxObject.name + "_Root").transform;
        go.transform.AttachToParent(root, false);
        root.AttachToParent(cam.transform, false);
        UpdateFXRoot();
    }

    void UpdateFXRoot()
    {
        // The pose is set on the root, not on the clone, and localRotation holds Euler angles in
        // degrees.
        root.localPosition = localPosition;
        root.localRotation = Quaternion.Euler(localRotation);
    }
}
