// Stand-in for Camera Filter Pack's CameraFilterPack_Colors_Brightness (VETASOFT image effect): holds its brightness, renders nothing.
using UnityEngine;

public class CameraFilterPack_Colors_Brightness : MonoBehaviour
{
    [Range(0f, 2f)]
    public float _Brightness = 1.5f;

    // Shared value the filter follows while playing; scripts drive the fade through it.
    public static float ChangeBrightness;

    void Start()
    {
        ChangeBrightness = _Brightness;
    }

    void Update()
    {
        if (Application.isPlaying)
        {
            _Brightness = ChangeBrightness;
        }
    }
}
