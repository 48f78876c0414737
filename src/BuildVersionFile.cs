using System;
using System.Collections;
using System.IO;
using System.Xml;
using SimpleJson;
using UnityEngine;
using TalveTro;


/// <summary>
/// Used as a coroutine. MoveNext keeps returning true while the request is still loading and
/// timeout has not been set; Current is always 0.
/// </summary>
public class BuildVersionFile : IEnumerator
{

	public enum BuildVersionFilePathType
	{
		StreamingPath,
		PersistentDataPath,
		Remote,
	}
	public string				path;
	public JsonObject			info;
	public bool					exist;//是否存在

	public bool					timeout=false;
	private long				timeoutTimer = 0;

	private WWW					www;
	public BuildVersionFilePathType	versionFilePathType = BuildVersionFilePathType.StreamingPath;
	public BuildVersionFile()
	{
	}

	public BuildVersionFile(string fpath ,bool local,string remoteUrl)
	{
		// path keeps only the directory part of fpath.
		path 	= Path.GetDirectoryName(fpath);
		
		string  loadPath  = null;
		/*fpath 线上线下都相同  , 即路径中都是有 WVFN 文件名 所以不用担心文件名不一致*/
		if (local)
		{
			// A copy in the save path is preferred. The streaming copy is used only when that file
			// does not exist.
			loadPath = Path.Combine(ResourceUpdater.savePath , fpath);		//先这个路径中取得
			versionFilePathType = BuildVersionFilePathType.PersistentDataPath;
			if (!File.Exists(loadPath))		
			{
				loadPath = Path.Combine(ResourceUpdater.streamingPath , fpath);
				versionFilePathType = BuildVersionFilePathType.StreamingPath;
			}
			loadPath = ResourcePathUtil.CheckLocalPathAvailable(loadPath);
		}
		else
		{
			string prefix = "/";
			if (remoteUrl.EndsWith("/"))
			{
				prefix = string.Empty;
			}
			loadPath = string.Format("{0}{1}{2}", remoteUrl, prefix, fpath);
			loadPath = UtilEx.GetTimeStampUrlFormat(loadPath);
			versionFilePathType = BuildVersionFilePathType.Remote;
		}
		
		Init(loadPath);
		
		// 结尾使用协成,确保发送网页请求，请求是否结束。最终将结果填充到版本文件对象中
	}
    // Prams: 路径
	public BuildVersionFile(string loadPath)
	{
		loadPath = ResourcePathUtil.CheckLocalPathAvailable(loadPath);
		Init(loadPath);

		// 结尾使用协成,确保发送网页请求，请求是否结束。最终将结果填充到版本文件对象中
	}

	void IEnumerator.Reset()
	{
	}
	object IEnumerator.Current
	{
		get
		{
			return 0;
		}
	}
	private void Init(string loadPath)
	{
		info					= new JsonObject();
		
		UILauncher.Log ("load path:" + loadPath + ",ChannelID:" + GameConfig.channelID);
		www 					= new WWW(loadPath);
	}

    public bool MoveNext()
    {
		// The error is logged on every poll for as long as it is set.
		if (!string.IsNullOrEmpty(www.error))
		{
			UILauncher.Log("------>>>>>> BuildVersionFile:"+www.error);
		}
		
		if (www.isDone)
		{
			TimeInfoManager.StopTimer(timeoutTimer);
			// 已获取到 指定路径下的 VersionFile 版本文件内容.
			if (string.IsNullOrEmpty(www.error))	
			{
               /*
			        把 VersionFile 版本文件中内容填充到info
			       （原文件名也可以使用WVFN，因为有action="add"，故将两个文件 版本号加载到info 中.
			        注1.解析两种文件；文件一  "<version value="230301"/>"   文件二 "<patch action="add" location="Client/build288.assetbundle.unity3d" size="57550791b" md5="9e4571d6dd795b5c306f31598bb4887d"/>"
			        注2.搞不清楚为什么，后加载的文件内容会覆盖先加载的文件内容
			            文件一. Cur_Version.txt  
						文件二. Client/Cur_Version.txt
			   */
				XmlDocument doc = new XmlDocument();
				// With no resolver, the document cannot fetch external DTDs or entities while
				// loading.
				doc.XmlResolver = null;
			    doc.LoadXml(www.text);//doc中加载文件  info 中保存的是两个文件 的 版本号
			    XmlElement root = doc.DocumentElement;
			    for (int i = 0; i < root.ChildNodes.Count; i++)// 集合中是 version 、 patche 两个标签对象
			    {
			        XmlNode node = root.ChildNodes[i];

			        // An element with children becomes an array of attribute maps, one per child,
			        // stored under the element's name. For example, two patch children give
			        // info["patch"] = [{...},{...}].
			        if (node.HasChildNodes)       // 是否有 标签/元素 ，类方法返回值为Boolean类型     如果有子节点，则返回 True，否则返回 False
			        {
			            JsonArray parent = new JsonArray();              // info 中装的是 “文件内容” ，不是"文件路径"
			            for (int j = 0; j < node.ChildNodes.Count;j++ )
			            {
				            
			                XmlNode child = node.ChildNodes[j];
			                JsonObject childInfo = new JsonObject();
			                for (int k = 0; k < child.Attributes.Count; k++)   // childInfo 中保存的应该是 “文件地址与文件内容”
			                {
								
			                    string attName = child.Attributes[k].Name;
			                    string attValue = child.Attributes[k].Value;
			                    childInfo[attName] = attValue;
			                }
			                parent.Add(childInfo);
			            }
						
			            info[node.Name] = parent;
			        }
			        else
			        {
			            // A leaf element's attributes go straight into info, so later same-named
			            // attributes overwrite earlier ones. For example, <version
			            // value="230301"/> gives info["value"] = "230301".
			            for (int j = 0; j < node.Attributes.Count;j++ )
			            {
			                string attName = node.Attributes[j].Name;
			                string attValue = node.Attributes[j].Value;
			                info[attName] = attValue;
			            }
			        }
			    }
			    // exist stays false when the request fails or has not finished.
			    exist = true;	// 转换 XML 文件成功
			}
			else
			{
				UILauncher.Log(www.error);
			}			
		}

        // if-else 语句中调用的 exist 和 timeout 均开始时没有调用过，默认为 false
        // 该方法将用于 协程中， 当执行协程中 用 if(not done) then return else (continue to next) , 确保发送 web 请求结束
        return  !www.isDone && !timeout;

	}
}
