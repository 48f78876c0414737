/*
 * Makes random position and rotation offsets every frame for duration seconds after Shake. It does
 * not move the transform; other code reads localPosition and localEulerAngles. Position offsets
 * are built along the camera's own right, up and forward axes.
 */
using UnityEngine;

//摇晃相机
public class CameraShaker : MonoBehaviour
{
    private float restTime = 0;
    public float duration = 0.1f;
    public Vector3 positionExtents = Vector3.zero;
    public Vector3 rotationExtents = Vector3.zero;

    public bool isShaking { get { return restTime > 0; } }
    public Vector3 localPosition { get; private set; }
    public Vector3 localEulerAngles { get; private set; }
     
    public void Update()
    {
        if (!isShaking)
            return;

        // The frame that pushes restTime to zero or below still draws new offsets. Those values
        // stay as they are until the next Shake.
        restTime -= Time.deltaTime;

        //统一到camera的坐标系
        localPosition = 
        Random.Range(-positionExtents.x, positionExtents.x) * transform.right +
        Random.Range(-positionExtents.y, positionExtents.y) * transform.up +
        Random.Range(-positionExtents.z, positionExtents.z) * transform.forward;
        
        localEulerAngles = new Vector3(
                                Random.Range(-rotationExtents.x, rotationExtents.x),
                                Random.Range(-rotationExtents.y, rotationExtents.y), 
                                Random.Range(-rotationExtents.z, rotationExtents.z));
    }
    
    //开始抖动
    public void Shake()
    {
        restTime = duration;
        
        // The offsets are zeroed so that no values from the previous shake show before the first
        // Update.
        localPosition = Vector3.zero;
        localEulerAngles = Vector3.zero;
    }
}
