/*
 * Shows a frames-per-second readout on a child UILabel named Label. Start fills a shared cache of
 * the strings FPS:0 to FPS:99. Each frame UpdateB counts one frame. Every half second of real time
 * it divides the count by the elapsed span and shows the matching cached string instead of
 * formatting a new one.
 */
using UnityEngine;
using System.Text;

public class CalcFPS : MonoBehaviour
{
    private UILabel label;
    private StringBuilder sbuilder = new StringBuilder(1024);
    
    private float updateInterval = 0.5f;
    private float lastUpdate;
    private float delta;
    private float lastInterval;
    private int frames;

    void Start()
    {
        label = transform.Find("Label").GetComponent<UILabel>();
        lastUpdate = 0;
        for(int i = 0;i< stringsFrom00To99.Length; ++i)
        {
            stringsFrom00To99[i] = string.Format("FPS:{0}", i);
        }
    }
    private static string[] stringsFrom00To99 = new string[100];
    void Update()
    {
        UpdateB();
    }
    /// <summary>
    /// Alternative readout built from Time.smoothDeltaTime with milliseconds, reusing one
    /// StringBuilder; Update calls UpdateB instead.
    /// </summary>
    void UpdateA()
    {
        delta = Time.time - lastUpdate;
        if (delta > updateInterval)
        {
            float fps = 1 / Time.smoothDeltaTime;

            sbuilder.Remove(0, sbuilder.Length);
            label.text = sbuilder.AppendFormat("FPS:{0:0.}({1:0.}ms)", fps, Time.smoothDeltaTime * 1000).ToString();
            lastUpdate = Time.time;
        }
    }

    void UpdateB()
    {
        frames++;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval)
        {
            float fps = frames / (timeNow - lastInterval);
            // Casting truncates and the clamp caps the index: 30 frames in 0.5 s gives 60 and
            // shows FPS:60, while 150 fps shows FPS:99.
            label.text = stringsFrom00To99[(int)Mathf.Clamp(fps, 0, stringsFrom00To99.Length - 1)];
            frames = 0;
            lastInterval = timeNow;
        }
    }


}
