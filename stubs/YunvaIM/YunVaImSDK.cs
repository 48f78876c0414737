// Stand-in for the YunVa IM SDK (namespace YunvaIM): there is no native voice library or YunVa service, so init, login, recording, speech and file transfer answer failed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace YunvaIM
{
    public enum ProtocolEnum
    {
        IM_RECORD_VOLUME_NOTIFY = 0x19016,
    }

    public enum Yvimspeech_language
    {
        im_speech_zn = 1,
        im_speech_ct = 2,
        im_speech_en = 3,
    }

    public enum yvimspeech_outlanguage
    {
        im_speechout_simplified = 0,
        im_speechout_traditional = 1,
    }

    // Every response carries a result code (0 = success) and a message.
    public class YunvaMsgBase
    {
        public int result;
        public string msg;
    }

    public class ImThirdLoginResp : YunvaMsgBase
    {
        public string nickName;
        public int userId;
    }

    public class ImRecordStopResp : YunvaMsgBase
    {
        public uint time;
        public string strfilepath;
    }

    public class ImRecordFinishPlayResp : YunvaMsgBase
    {
    }

    public class ImSpeechStopResp : YunvaMsgBase
    {
        public string text;
        public string url;
    }

    public class ImUploadFileResp : YunvaMsgBase
    {
        public string fileurl;
        public string fileid;
    }

    public class ImDownLoadFileResp : YunvaMsgBase
    {
        public string filename;
        public string fileid;
    }

    public class ImRecordVolumeNotify
    {
        public string v_ext;
        public int v_volume;
    }

    /// <summary>
    /// Handlers by notification; the SDK would call them when its native side reports. Nothing
    /// reports here.
    /// </summary>
    public static class EventListenerManager
    {
        private static readonly Dictionary<ProtocolEnum, Action<object>> table = new Dictionary<ProtocolEnum, Action<object>>();

        public static void AddListener(ProtocolEnum protocolEnum, Action<object> handler)
        {
            Action<object> existing;
            table.TryGetValue(protocolEnum, out existing);
            table[protocolEnum] = existing + handler;
        }
    }

    public class YunVaImSDK
    {
        private const int ResultFailed = -1;
        private const string NotAvailable = "YunVa IM service not available";

        private static YunVaImSDK _instance;

        public static YunVaImSDK instance
        {
            get
            {
                if (_instance == null)
                    _instance = new YunVaImSDK();
                return _instance;
            }
        }

        private Yvimspeech_language speechLanguage = Yvimspeech_language.im_speech_zn;
        private yvimspeech_outlanguage speechOutLanguage = yvimspeech_outlanguage.im_speechout_simplified;

        /// <summary>
        /// Returns 0 on success; the native library is missing, so it fails.
        /// </summary>
        public int YunVa_Init(int context, uint appid, string path, bool isTest, bool oversea)
        {
            return ResultFailed;
        }

        public void YunVaOnLogin(string tt, string gameServerID, string[] wildCard, int readStatus, Action<ImThirdLoginResp> Response)
        {
            if (Response != null)
                Response(new ImThirdLoginResp { result = ResultFailed, msg = NotAvailable });
        }

        public void YunVaLogOut()
        {
        }

        public void RecordSetInfoReq(bool isGetVolume)
        {
        }

        public void RecordStartRequest(string filePath, int speech = 0, string ext = "")
        {
            // There is no microphone: the recording does not begin.
        }

        public void RecordStopRequest(Action<ImRecordStopResp> Response, Action<ImUploadFileResp> UploadResponse = null, Action<ImSpeechStopResp> SpeechResponse = null)
        {
            if (Response != null)
                Response(new ImRecordStopResp { result = ResultFailed, msg = NotAvailable, strfilepath = string.Empty });
        }

        public void RecordStartPlayRequest(string filePath, string url, string ext, Action<ImRecordFinishPlayResp> Response)
        {
            if (Response != null)
                Response(new ImRecordFinishPlayResp { result = ResultFailed, msg = NotAvailable });
        }

        public void RecordStopPlayRequest()
        {
        }

        public void SpeechSetLanguage(Yvimspeech_language langueage = Yvimspeech_language.im_speech_zn, yvimspeech_outlanguage outlanguage = yvimspeech_outlanguage.im_speechout_simplified)
        {
            speechLanguage = langueage;
            speechOutLanguage = outlanguage;
        }

        public void SpeechStartRequest(string filePath, string ext, Action<ImSpeechStopResp> Response, int type = 0, string url = "")
        {
            if (Response != null)
                Response(new ImSpeechStopResp { result = ResultFailed, msg = NotAvailable });
        }

        public void UploadFileRequest(string filePath, string fileId, Action<ImUploadFileResp> Response)
        {
            if (Response != null)
                Response(new ImUploadFileResp { result = ResultFailed, msg = NotAvailable, fileid = fileId });
        }

        public void DownLoadFileRequest(string url, string filePath, string fileid, Action<ImDownLoadFileResp> Response)
        {
            if (Response != null)
                Response(new ImDownLoadFileResp { result = ResultFailed, msg = NotAvailable, fileid = fileid });
        }
    }
}

// VoiceChatHelper.cs names this namespace in a using line; no type of it is used.
namespace NetHelp
{
}
