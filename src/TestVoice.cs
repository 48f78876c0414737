/*
 * Provides an immediate-mode GUI test panel that drives the VideoTroopsAPI singleton: its buttons
 * initialize the SDK, log in and out, go on and off the mic, pause or resume real-time playback,
 * record audio and set the mic mode. Each SDK call takes a callback that writes its JSON reply
 * into sjson or sTest, and OnGUI draws both as labels on every pass. Awake registers handlers with
 * YvEventListenerManager, so incoming text, voice, rich-message and mic-mode notifications update
 * the same fields and play any received voice URLs.
 */
using UnityEngine;
using UnityEngine.UI;
using TalveTro;

public class TestVoice : MonoBehaviour
{
	public GUISkin guiSkin;
	public GameObject cube;
	
	/// <summary>
	/// Holds the text field's contents, which the send button sends as a text message; an incoming
	/// text message overwrites it.
	/// </summary>
	private string sModeType = "请设置麦模式:0自由模式，1抢麦模式，2指挥模式";
	private int modeType;
	private string sTest = "初始化";
	private string sjson = "显示json";
	
	private string voiceUrl = string.Empty;
	
	private bool mic = true;
	private bool isPause = true;
	private bool isTest = true;
	
	private bool mode1 = false;
	private bool mode2 = false;
	private bool mode3 = false;
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	void OnGUI()
	{

		if(guiSkin != null)
		{
			GUI.skin=guiSkin;
		}

			sModeType = GUI.TextField(new Rect(10, 0, 400, 100), sModeType);

			if (GUI.Button(new Rect(420, 0, 100, 100), "发送"))
			{
	            // The reply callback runs later, when the SDK answers, and only stores the message
	            // for the label.
	            YvMonoSingleton<VideoTroopsAPI>.Instance.SendTextMessage(sModeType, "test", delegate(string msg)
					{
						sjson = msg;
					});
				}

		isTest = GUI.Toggle(new Rect(525, 50, 100, 100), isTest, "测试服务器");

			if (GUI.Button(new Rect(20, 200, 200, 100), "初始化"))
			{
	            // Audio tools are initialized only inside the init callback, so recording depends
	            // on SDK init having completed.
	            YvMonoSingleton<VideoTroopsAPI>.Instance.YvChatSDKInit("YOUR_APP_ID",  false,  delegate(string msg)
					{
						YvMonoSingleton<VideoTroopsAPI>.Instance.AudioToolsInit();
						Debug.Log("测试服务器：" + isTest);
					});
				}

			if ((GUI.Button(new Rect(230, 200, 200, 100), "登录队伍")))
			{
	            YvMonoSingleton<VideoTroopsAPI>.Instance.LoginWithSeq("4321", delegate(string msg)
					{
						sjson = msg;
					});
				}
		

			if ((GUI.Button(new Rect(440, 200, 200, 100),"登出队伍")))
			{
	            YvMonoSingleton<VideoTroopsAPI>.Instance.Logout( delegate(string msg)
					{
						sjson = msg;
					});
				}
		
			if ((GUI.Button(new Rect(20, 310, 200, 100), "上麦")))
			{
				mic = true;	

				YvMonoSingleton<VideoTroopsAPI>.Instance.ChatMic(mic, string.Empty, delegate(string msg)
					{
						sjson = msg;
					});
			}

			if ((GUI.Button(new Rect(230,310 , 200, 100), "下麦")))
			{
				mic = false;
				YvMonoSingleton<VideoTroopsAPI>.Instance.ChatMic(mic, string.Empty, delegate(string msg)
					{
						sjson = msg;
					});
			}
		
			if ((GUI.Button(new Rect(20,420 , 200, 100), "暂停实时播放")))
			{
				isPause = true;

				YvMonoSingleton<VideoTroopsAPI>.Instance.SetPausePlayRealAudio(isPause);
			}

			if ((GUI.Button(new Rect(230, 420, 200, 100), "恢复实时播放")))
			{
				isPause = false;

				YvMonoSingleton<VideoTroopsAPI>.Instance.SetPausePlayRealAudio(isPause);

				// Resuming playback also requests mic mode 2, whatever the mode toggles below are
				// set to.
				YvMonoSingleton<VideoTroopsAPI>.Instance.MicModeSettingReq(2, delegate(string msg)
				{
						Debug.Log("麦模式设置完成的回调：" + msg);
				});
			}

			if ((GUI.Button(new Rect(20, 530, 100, 100), "录音")))
			{
				string path = Application.persistentDataPath + "/";
				
				Debug.Log(path);
	             // Recording writes under persistentDataPath. On completion, the callback reads
	             // filePath and voiceDuration from the JSON, then sends the file as a voice
	             // message and requests recognition of it.
	             YvMonoSingleton<VideoTroopsAPI>.Instance.AudioToolsStartRecord(path,2000,120000, delegate(string msg)
				{
					Debug.Log("录音完成:{1}" + msg);
					sjson = msg;


					LitJson.JsonData data = LitJson.JsonMapper.ToObject(msg);
					string filePath = JsonHelp.getStringValue(data,"filePath");
					// getIntValue yields 0 when voiceDuration is missing or is not an int, so a
					// duration of 0 is passed on in that case.
					int duration = JsonHelp.getIntValue(data,"voiceDuration");

				 	YvMonoSingleton<VideoTroopsAPI>.Instance.SendVoiceMessage(filePath,duration, string.Empty, delegate(string msgs)
				 	{
							Debug.Log("SendVoiceMessageCallBack");
					 		sTest = msgs;
				 	});

					// Recognition chains further: its reply supplies text and voiceUrl, which are
					// played back locally and also sent together as a rich message that reuses the
					// recording's duration.
					YvMonoSingleton<VideoTroopsAPI>.Instance.VoiceRecognizeReq(0, 0, filePath, duration, string.Empty, 
					delegate(string msg2)
					{
						Debug.Log("识别完成:" + msg2);

						LitJson.JsonData data2 = LitJson.JsonMapper.ToObject(msg2);
						string text = JsonHelp.getStringValue(data2,"text");
						string voiceurl = JsonHelp.getStringValue(data2,"voiceUrl");

						YvMonoSingleton<VideoTroopsAPI>.Instance.AudioToolsPlayOnlineAudio(voiceurl , delegate(string msgs)
				 		{
							Debug.Log("通过URL播放完成的回调：" + msgs);
				 		});

						YvMonoSingleton<VideoTroopsAPI>.Instance.SendRichMessage(text,voiceurl , duration, string.Empty, delegate(string msg3)
				        {
					 		sTest = msg3;
				        });

					});
				});
			}
				
			if ((GUI.Button(new Rect(130, 530, 100, 100), "停止录音")))
			{
				YvMonoSingleton<VideoTroopsAPI>.Instance.AudioToolsStopRecord();
			}

			if ((GUI.Button(new Rect(440, 420, 200, 100), "查询是否暂停播放实时语音")))
			{
				bool isPauseAudio = YvMonoSingleton<VideoTroopsAPI>.Instance.IsPausePlayRealAudio();
				// Exactly one of the two branches runs, so after the click sjson always reflects
				// the current pause state.
				if (isPauseAudio)
				{
					sjson = "==暂停播放实时语音";
				}
				
				if (!isPauseAudio)
				{
					sjson = "==恢复播放实时语音";
				}
				
			}

			// Each checked toggle clears the other two, so at most one stays checked after the
			// pass. With none checked, the button below sends mode 0, because modeType starts at
			// 0.
			mode1 = GUI.Toggle(new Rect(250, 540, 100, 100), mode1, "自由模式");
			if(mode1)
			{
				mode2 = false;
				mode3 = false;
			}
			mode2 = GUI.Toggle(new Rect(350, 540, 100, 100), mode2, "抢麦模式");
			if(mode2)
			{
				mode1 = false;
				mode3 = false;
			}

			mode3 = GUI.Toggle(new Rect(450, 540, 100, 100), mode3, "指挥模式");
			if(mode3)
			{
				mode1 = false;
				mode2 = false;
			}

			if ((GUI.Button(new Rect(440, 310, 200, 100), "设置麦模式")))
			{
				int modeType = 0;
				if(mode1)
				{
					modeType = 0;
				}
				else if( mode2)
				{
					modeType = 1;
				}else if( mode3)
				{
					modeType = 2;
				}

				Debug.Log(modeType.ToString());

				YvMonoSingleton<VideoTroopsAPI>.Instance.MicModeSettingReq(modeType, null);
			}


		
		GUI.Label(new Rect(100, 120, 800, 60), sTest);
		GUI.Label(new Rect(100, 150, 800, 60), sjson);
	  }

	void Awake()
	{
	    YvEventListenerManager.AddListener(YvListenerEven.ReceiveTextMessageNotify, delegate(object obj)
			{
				sjson = obj.ToString();
				LitJson.JsonData data = LitJson.JsonMapper.ToObject(obj.ToString());

				string text = JsonHelp.getStringValue(data,"text");
				sModeType = text;
			});
		
	    YvEventListenerManager.AddListener(YvListenerEven.ReceiveVoiceMessageNotify, delegate(object obj)
			{
				string jsonStr = obj.ToString();
				sjson = jsonStr;
				LitJson.JsonData data = LitJson.JsonMapper.ToObject(jsonStr);
				// The received voice URL is kept in voiceUrl and played at once, and the play
				// reply replaces sTest.
				voiceUrl = JsonHelp.getStringValue(data,"voiceUrl");

				YvMonoSingleton<VideoTroopsAPI>.Instance.AudioToolsPlayOnlineAudio(voiceUrl , delegate(string resp)
				{
					sTest = resp;
				});

			});
		
	    YvEventListenerManager.AddListener(YvListenerEven.MicModeChangeNotify, delegate(object obj)
			{
				sTest = obj.ToString();
			});

	    YvEventListenerManager.AddListener(YvListenerEven.SendRealTimeVoiceMessageErrorNotify, delegate(object obj)
			{
				sTest = obj.ToString() + "语音发送失败";
			});

	    // UserStateNotify and KickOutNotify get empty handlers, so those events are received but
	    // change nothing here.
	    YvEventListenerManager.AddListener(YvListenerEven.UserStateNotify, delegate(object obj)
			{
				
			});

	    YvEventListenerManager.AddListener(YvListenerEven.KickOutNotify, delegate(object obj)
			{
			});
        

        // A rich message shows its text in sTest, and its voiceUrl is played with an empty
        // completion callback.
        YvEventListenerManager.AddListener(YvListenerEven.ReceiveRichMessageNotify, delegate(object obj)
        {
					Debug.Log("收到识别消息：" + obj.ToString());

					LitJson.JsonData data2 = LitJson.JsonMapper.ToObject(obj.ToString());
					string text = JsonHelp.getStringValue(data2,"text");
					string voiceurl = JsonHelp.getStringValue(data2,"voiceUrl");

					sTest = text;

					YvMonoSingleton<VideoTroopsAPI>.Instance.AudioToolsPlayOnlineAudio(voiceurl , delegate(string msgs)
				 	{
					});
        });
	}
	

}
