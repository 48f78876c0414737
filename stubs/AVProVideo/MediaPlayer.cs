// Stand-in for AVPro Video's MediaPlayer (RenderHeads): keeps the opened path and auto-start flag; no video decodes.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation
        {
            AbsolutePathOrURL,
            RelativeToProjectFolder,
            RelativeToStreamingAssetsFolder,
            RelativeToDataFolder,
            RelativeToPeristentDataFolder,
        }

        public FileLocation m_VideoLocation = FileLocation.RelativeToStreamingAssetsFolder;
        public string m_VideoPath;
        public bool m_AutoStart = true;

        /// <summary>
        /// Records the video to open. Fails on an empty path, as the real player does.
        /// </summary>
        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            m_VideoLocation = location;
            m_VideoPath = path;
            m_AutoStart = autoPlay;
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("[AVProVideo] No file path specified");
                return false;
            }
            return true;
        }
    }
}
