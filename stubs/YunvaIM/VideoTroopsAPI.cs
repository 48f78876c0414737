// Stand-in for the YunVa real-time voice SDK's VideoTroopsAPI and YvListenerEven (namespace TalveTro, beside src/TalveTro/): no native library or voice service, so every request answers a failure JSON.
using System;

namespace TalveTro
{
    // The SDK notifications YvEventListenerManager keys its handlers by; nothing raises them here.
    public enum YvListenerEven
    {
        SendRealTimeVoiceMessageErrorNotify,
        ReceiveRealTimeVoiceMessageNofify,
        ReceiveTextMessageNotify,
        ReceiveVoiceMessageNotify,
        MicModeChangeNotify,
        UserStateNotify,
        KickOutNotify,
        ReceiveRichMessageNotify,
    }

    public class VideoTroopsAPI : YvMonoSingleton<VideoTroopsAPI>
    {
        // The SDK answers in JSON with a result code (0 = success) and a message.
        private const string Failed = "{\"result\":-1,\"msg\":\"YunVa voice service not available\"}";

        private bool pausePlayRealAudio;

        private static void Fail(Action<string> callback)
        {
            if (callback != null)
                callback(Failed);
        }

        public void YvChatSDKInit(string appId, bool isTest, Action<string> callback)
        {
            Fail(callback);
        }

        public void AudioToolsInit()
        {
        }

        public void LoginWithSeq(string seq, Action<string> callback)
        {
            Fail(callback);
        }

        public void LoginBindingWithTT(string tt, string seq, Action<string> callback)
        {
            Fail(callback);
        }

        public void Logout(Action<string> callback)
        {
            Fail(callback);
        }

        public void ChatMic(bool onOff, string expand, Action<string> callback)
        {
            Fail(callback);
        }

        public void ChatMicWithTimeLimit(int timeLimit, string expand, Action<string> callback)
        {
            Fail(callback);
        }

        public void SetPausePlayRealAudio(bool pause)
        {
            pausePlayRealAudio = pause;
        }

        public bool IsPausePlayRealAudio()
        {
            return pausePlayRealAudio;
        }

        public void MicModeSettingReq(int modeType, Action<string> callback)
        {
            Fail(callback);
        }

        public void SetAudioPlayStreamType(int streamType)
        {
            // No audio output to route.
        }

        public void AudioToolsStartRecord(string path, int minMillSeconds, int maxMillSeconds, Action<string> callback)
        {
            // There is no microphone: the recording fails at once.
            Fail(callback);
        }

        public void AudioToolsStopRecord()
        {
        }

        public void AudioToolsPlayAudio(string filePath, Action<string> callback)
        {
            Fail(callback);
        }

        public void AudioToolsPlayOnlineAudio(string url, Action<string> callback)
        {
            Fail(callback);
        }

        public void SendVoiceMessage(string filePath, int voiceDuration, string expand, Action<string> callback)
        {
            Fail(callback);
        }

        public void SendTextMessage(string text, string expand, Action<string> callback)
        {
            Fail(callback);
        }

        public void SendRichMessage(string text, string voiceUrl, int voiceDuration, string expand, Action<string> callback)
        {
            Fail(callback);
        }

        public void VoiceRecognizeReq(int recognizeLanguage, int outputTextLanguageType, string voiceFilePath, int voiceDuration, string expand, Action<string> callback)
        {
            Fail(callback);
        }
    }
}
