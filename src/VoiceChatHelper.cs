/*
 * Wraps the voice IM SDK singleton in static calls that Lua can use: initialization, login and
 * logout, recording, playback, speech recognition, and upload and download of recordings. Each
 * asynchronous call logs the SDK result, then passes the raw response object to the LuaFunction if
 * one was given. Init also registers ImRecordVolume for record volume notifications, and a
 * successful login sends RecordSetInfoReq(true). Recording and download paths are built from the
 * current file time under Application.persistentDataPath.
 */
using UnityEngine;

using System;
using LuaInterface;
using YunvaIM;
using NetHelp;
using SimpleJson;

public class VoiceChatHelper {

   
    private static Action<ImThirdLoginResp> _Login;

    public VoiceChatHelper()
    {
       
    }

    /// <summary>
    /// 初始化易娃sdk
    /// </summary>
    public static void Init(uint appid, bool oversea) {
        // The listener is added again on every call to Init.
        EventListenerManager.AddListener(ProtocolEnum.IM_RECORD_VOLUME_NOTIFY, ImRecordVolume);
        int res = -1;
        // An appid of 0 selects a fixed id and a true flag; any other appid is passed through with
        // false.
        if (appid == 0){
            res = YunVaImSDK.instance.YunVa_Init(0, 300000, Application.persistentDataPath, true, oversea);
        }
        else {
            res = YunVaImSDK.instance.YunVa_Init(0, appid, Application.persistentDataPath, false, oversea);
        }

        // The SDK reports success as 0; a failure is only logged, and Init does not return the
        // code.
        if (res == 0) {
            
            Debug.Log("VoiceChatHelper 初始化成功...");
        }
        else {
            Debug.Log("VoiceChatHelper 初始化失败...");
        }
    }

    /// <summary>
    /// 登录
    /// </summary>
    public static void Login(string nickName, string uid, string gameServerID, string wildCard1, string wildCard2)
    {
        // nickName and uid are escaped before being inserted into the JSON.
        string defJson = "{{\"nickname\":\"{0}\",\"uid\":\"{1}\"}}";
        string json = string.Format(defJson, JsonEscape(nickName), JsonEscape(uid));
        // The two wildcards are passed as a two-element array; the login result arrives later
        // through the callback, not as a return value.
        YunVaImSDK.instance.YunVaOnLogin(json, gameServerID, new string[] { wildCard1, wildCard2 }, 0, (data) =>
        {
            if (data.result == 0)
            {                
                string msg = string.Format("登录成功，昵称:{0},用户ID:{1}", data.nickName, data.userId);
                Debug.Log(msg);

                YunVaImSDK.instance.RecordSetInfoReq(true);
            }
            else
            {
                string msg = string.Format("登录失败，错误消息：{0}", data.msg);
                Debug.Log(msg);
            }
        });

    }

    /// <summary>
    /// 登出
    /// </summary>
    public static void Logout()
    {
        YunVaImSDK.instance.YunVaLogOut();
    }

    /// <summary>
    /// 录音
    /// </summary>
    public static string Record()
    {
        // ToFileTime counts 100-nanosecond ticks, so calls at different ticks get different names;
        // the path is returned as soon as recording is requested.
        string filePath = string.Format("{0}/{1}.amr",Application.persistentDataPath, DateTime.Now.ToFileTime());
        Debug.Log("FilePath:" + filePath);
        YunVaImSDK.instance.RecordStartRequest(filePath, 0, string.Empty);
        return filePath;
    }

    /// <summary>
    /// 停止录音
    /// </summary>
    public static void StopRecord(LuaFunction func)
    {
        // The recorded file's path arrives in the callback data, which is passed unchanged to
        // func.
        YunVaImSDK.instance.RecordStopRequest((data) =>
        {
            string path = data.strfilepath;
            Debug.Log("停止录音返回:" + path);
            if(func!=null)
                func.Call(data);
        }, null, null);
    }

    /// <summary>
    /// 播放
    /// </summary>
    public static void RecordPlay(string recordPath, LuaFunction func)
    {
        YunVaImSDK.instance.RecordStartPlayRequest(recordPath,"","", (data) =>
        {
            if (data.result == 0)
            {
                Debug.Log("播放成功");
            }
            else
            {
                Debug.Log("播放失败");
            }
            // func is called after logging, whether playback succeeded or not.
            if (func != null)
                func.Call(data);
        });
    }

    /// <summary>
    /// 停止播放
    /// </summary>
    public static void StopRecordPlay()
    {
        YunVaImSDK.instance.RecordStopPlayRequest();
    }

    /// <summary>
    /// 语音识别
    /// </summary>
    public static void SpeechStart(string recordPath, string recordUrlPath, LuaFunction func)
    {
        Debug.Log("语音识别");
        // The recognition input and output languages are set again before every request.
        YunVaImSDK.instance.SpeechSetLanguage(Yvimspeech_language.im_speech_zn, yvimspeech_outlanguage.im_speechout_simplified);
        YunVaImSDK.instance.SpeechStartRequest(recordPath, recordUrlPath,(data)=>{
            if (data.result == 0)
            {
                Debug.Log("识别成功，识别内容:" + data.text);
            }
            else
            {
                Debug.Log("识别失败，原因:" + data.msg);
            }
            if (func != null)
                func.Call(data);
        },0, string.Empty);
    }

    /// <summary>
    /// 上传录音文件
    /// </summary>
    public static void UploadFile(string recordPath, LuaFunction func)
    {
        Debug.Log("准备上传：" + recordPath);
        YunVaImSDK.instance.UploadFileRequest(recordPath, "", (data) =>
        {
            if(data.result==0)
            {
                // On success, data.fileurl holds the uploaded file's address; func receives the
                // whole response either way.
                string fileUrl = data.fileurl;
                Debug.Log("上传成功:" + fileUrl);
            }
            else
            {
                Debug.Log("上传失败:" + data.msg);
            }
            if (func != null)
                func.Call(data);
        });
    }

    /// <summary>
    /// 下载文件
    /// </summary>
    public static void DownLoadFile(string recordUrlPath, LuaFunction func)
    {
        // The local target path is generated here, in the same form Record uses, rather than
        // supplied by the caller.
        string recordPath = string.Format("{0}/{1}.amr", Application.persistentDataPath, DateTime.Now.ToFileTime());
        Debug.Log("下载语音:" + recordPath);
        YunVaImSDK.instance.DownLoadFileRequest(recordUrlPath, recordPath, "88888", (data) =>
        {
            if(data.result==0)
            {
                Debug.Log("下载成功:" + data.filename);
            }
            else
            {
                Debug.Log("下载失败:" + data.msg);
            }
            if (func != null)
                func.Call(data);
        });
    }

    private static string JsonEscape(string s)
    {
        if (s == null) return string.Empty;
        System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
        foreach (char c in s)
        {
            if (c == '"' || c == '\\') sb.Append('\\').Append(c);
            else if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
            else sb.Append(c);
        }
        return sb.ToString();
    }

    private static void ImRecordVolume(object data) {
        // The payload is cast to ImRecordVolumeNotify, and its v_volume is only logged.
        ImRecordVolumeNotify voice = data as ImRecordVolumeNotify;
        Debug.Log("ImRecordVolumeNotify:v_volume=" + voice.v_volume);
    }
}
