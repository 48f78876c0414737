// Stand-in for Camera Filter Pack's CameraFilterPack_Colors_Adjust_ColorRGB (VETASOFT image effect): holds its colour settings, renders nothing.
using UnityEngine;

public class CameraFilterPack_Colors_Adjust_ColorRGB : MonoBehaviour
{
    [Range(-2f, 2f)]
    public float Red = 0f;
    [Range(-2f, 2f)]
    public float Green = 0f;
    [Range(-2f, 2f)]
    public float Blue = 0f;
    [Range(-1f, 1f)]
    public float Brightness = 0f;
}
