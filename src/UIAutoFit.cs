/*
 * Shifts the anchors of a child named Frame by per-device offsets from the uiFrameFit CSV config.
 * The config row is chosen by matching each row's regex against SystemInfo.deviceModel. The config
 * loads once into static fields. Instances that wake before it is ready queue themselves in
 * fitList and are fitted when the load callback runs. Each instance fits at most once. If no row
 * matches, instances are marked fitted without any change.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using SimpleJson;

public class UIAutoFit : MonoBehaviour
{
    /// <summary>
    /// Stops a second FitFrame from adding the offsets twice.
    /// </summary>
    private bool fitted = false;

    static string deviceModel;
	static JsonObject frameConfig;

	[DllImport ("__Internal")]
	private static extern string _GetDeviceModel();

	private static bool initedFrameConfig = false;
	private static List<UIAutoFit> fitList = new List<UIAutoFit>();

	void Awake()
	{
		FitFrame ();
	}

	void FitFrame()
	{
		if (!initedFrameConfig) {
			fitList.Add (this);
			InitFrameFitConfig();
		} else {
			if (fitted) {
				return;
			}

			if (frameConfig != null) {
				Transform frame = transform.Find ("Frame");
				if (frame) {
					UIWidget widget = frame.GetComponent<UIWidget> ();
					if (widget && widget.isAnchored) {
						// Only anchors whose target has a UIPanel with no clipping are shifted.
						// The offset adds to NGUI's relative factor, a fraction of the target's
						// size, so 0.05 on a left anchor at 0 gives 0.05.
						Action<UIRect.AnchorPoint, float>  doAdjust = delegate(UIRect.AnchorPoint anchorPoint, float offset) {
							if (anchorPoint != null && anchorPoint.target != null) {
								UIPanel panel = anchorPoint.target.GetComponent<UIPanel> ();
								if (panel && panel.clipping == UIDrawCall.Clipping.None) {
									anchorPoint.relative += offset;
								}
							}
						};
						doAdjust (widget.leftAnchor, CommonExtern.GetFloat (frameConfig, "leftOffset"));
						doAdjust (widget.rightAnchor, CommonExtern.GetFloat (frameConfig, "rightOffset"));
						doAdjust (widget.topAnchor, CommonExtern.GetFloat (frameConfig, "topOffset"));
						doAdjust (widget.bottomAnchor, CommonExtern.GetFloat (frameConfig, "bottomOffset"));
						// The anchors are recomputed so the changed relative values take effect at
						// once.
						widget.ResetAndUpdateAnchors ();
					}
				}
			}
			fitted = true;
		}
	}

	static string getDeviceModel() {
		string deviceModel = string.Empty;
		deviceModel = SystemInfo.deviceModel;
        Debug.Log("Got device model is: " + deviceModel);

        return deviceModel;
    }

    private static void InitFrameFitConfig()
    {
        // The device model is read once and cached for every later lookup.
        if (deviceModel == null)
        {
            deviceModel = getDeviceModel();
        }

        if (!initedFrameConfig)
        {
            Debug.Log("try to get frameFit config by device: " + deviceModel);
            try
            {
                ConfigLoader.Instance.LoadCSVFileInJson("uiFrameFit", delegate(JsonArray arry)
                {
                    for (int i = 0; i < arry.Count; i++)
                    {
                        JsonObject config = arry[i] as JsonObject;
                        string matchRegex = CommonExtern.GetString(config, "matchRegex");
                        // The first matching row wins, and later rows are not checked.
                        if (Regex.IsMatch(deviceModel, matchRegex))
                        {
							frameConfig = config;
                            Debug.Log("uiFrameFit matched!!!  and matched config is: " + config.ToString());
                            break;
                        }
                    }

                    // Queued instances are fitted only after the flag is set, so their FitFrame
                    // calls take the fitting branch instead of queueing again.
                    initedFrameConfig = true;
                    if (fitList.Count > 0)
                    {
                        foreach (UIAutoFit fit in fitList)
                        {
                            fit.FitFrame();
                        }
                        fitList.Clear();
                    }

                });
            }
            catch (Exception e)
            {
                // If the load throws, the error is logged and initedFrameConfig stays false, so a
                // later instance requests the load again.
                DebugEx.LogError(e.Message + "\n" + e.StackTrace);
            }
        }
    }
}
