/*
 * Applies the red, green, blue and brightness fields to a color filter on the main game camera.
 * Update looks for the camera and its filter each frame until both are found, then enables the
 * filter and sets the values once. After that, only enabling or disabling this component switches
 * the filter on or off.
 */
using UnityEngine;

public class CameraColorSetting : MonoBehaviour 
{
	public float red;
	public float green;
	public float blue;
	public float brightness;

	private CameraFilterPack_Colors_Adjust_ColorRGB colorRGB;

	void OnEnable() {
		if(colorRGB){
			colorRGB.enabled = true;
		}
	}

	void OnDisable() {
		if(colorRGB){
			colorRGB.enabled = false;
		}
	}

	void Update() {
		if(colorRGB != null){
			return;
		}
		
		Camera cam = Singleton<GameMainCamera>.Instance.camera;
		
		if(cam == null){
			return;
		}
		
		colorRGB = cam.GetComponent<CameraFilterPack_Colors_Adjust_ColorRGB>();
		
		if( colorRGB != null){
			colorRGB.enabled = true;
			SetColor ();
		}
	}

	void SetColor() {
		colorRGB.Red = red;
		colorRGB.Green = green;
		colorRGB.Blue = blue;
		colorRGB.Brightness = brightness;
	} 
}
