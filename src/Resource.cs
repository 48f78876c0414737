/*
 * Tracks the loading of one resource: its WWW asset bundle, the dependency cells it waits on, and
 * the callbacks to run when it is ready. CheckLoadCompleted calls LoadCompleted once waitCount is
 * 0. LoadCompleted takes the bundle's main asset as prefab, runs and clears the callbacks, then
 * frees memory according to the ReleaseType. LoadProgress weighs the bundle and the dependencies
 * at half each, and Dispose releases the dependency cells and the bundle.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BestHTTP;

public class Resource : IDisposable
{   
	/// <summary>
	/// 资源的WWW对象
	/// </summary>
	public WWW www;
	
	/// <summary>
	/// 资源的名称
	/// </summary>
	public string resName;
	
	public string assetBundleName;

	/// <summary>
	/// 资源的类型（tag）
	/// </summary>	
	public ResourceType type;
	
	/// <summary>
	/// 载入状态标志
	/// </summary>
	public bool loadCompleted;
	
	/// <summary>
	/// 载入完成时发送的notify列表
	/// </summary>
	public List<Action<Resource>> notifyList;

	/// <summary>
	/// 依存包列表
	/// </summary>
	private List<AssetBundleCell> dependencyList;
	
	/// <summary>
	/// 目标载入对象
	/// </summary>
	public UnityEngine.Object prefab;
	
	public UnityEngine.Object gameobject;
	
	// 释放和引用计数
	public int waitCount;
	public int refCount;
	private ReleaseType rType;
	
	/// <summary>
	/// 资源类的构造函数
	/// </summary>
	/// <param name='name'>
	/// 资源名称
	/// </param>
	/// <param name='type'>
	/// 资源类型
	/// </param>
	public Resource(string name, ResourceType type, ReleaseType rType, Action<Resource> loaded)
	{
		resName = name;
		loadCompleted = false;
		this.type = type;
		refCount = 0;
		this.rType = rType;
		// Computed only after resName and type are set, because the bundle name is derived from
		// both.
		assetBundleName = ResourcePathUtil.GetAssetBundleName(this);
		// notifyList中存放该Resource载入完成后的回调函数，在检查资源载入完成后逐一进行通知
		notifyList = new  List<Action<Resource>>();
		dependencyList = new List<AssetBundleCell>();
		if (loaded != null)
		{
			notifyList.Add(loaded);
		}
	}
	
	/// <summary>
	/// 添加依存资源
	/// </summary>
	public void AddDependencyCell(AssetBundleCell cell)
	{
		dependencyList.Add(cell);
		// The link goes both ways: the cell is also told about this resource.
		cell.AddResource(this);
	}
	
	/// <summary>
	/// 检查是否完成读取
	/// </summary>
	public void CheckLoadCompleted()
	{
		if (waitCount == 0)
		{
			LoadCompleted();
		}
	}
	
	/// <summary>
	/// 资源加载完成时执行
	/// </summary>
	public void LoadCompleted()
	{
		loadCompleted = true;
		//如果预制尚未载入，则从AB包取主资源
		if (prefab == null && www != null && www.isDone && www.assetBundle != null)
		{
			prefab = www.assetBundle.mainAsset;
		}

		#region 启动通知
		// Callbacks are copied and the list is cleared before any of them runs. A callback added
		// during these calls therefore waits for the next LoadCompleted instead of running now.
		Action<Resource>[] toCall = new Action<Resource>[notifyList.Count];
		notifyList.CopyTo(toCall);
		notifyList.Clear();
		for (int j = 0; j < toCall.Length; j++)
		{
			if (toCall[j] != null)
			{
				toCall[j](this);
			}
		}
		#endregion
		
		#region 依资源类型释放资源
		switch (rType)
		{
		// All releases everything once the callbacks have seen the prefab, including the
		// dependency cells and this resource's entry in ResourceManager. KeepDepends drops the
		// bundle and prefab but keeps the cells. Preload drops only the bundle and keeps the
		// prefab.
		case ReleaseType.All:
			//释放依存项资源
			for (int i = 0; i < dependencyList.Count; i++)
			{
				ResourceManager.Instance.UnloadAssetBundleCell(dependencyList[i]);
			}
			dependencyList.Clear();
			if (www != null && www.isDone)
			{
                if (www.assetBundle != null)
				    www.assetBundle.Unload(false);
				www.Dispose();
				www = null;
				prefab = null;
			}
			ResourceManager.Instance.Unload(this);
			break;

		//保持依存关系
		case ReleaseType.KeepDepends:
			if (www != null && www.isDone)
			{
                if (www.assetBundle != null)
				    www.assetBundle.Unload(false);
				www.Dispose();
				www = null;
				prefab = null;
			}
			break;
		
		//保持依存关系和实体资源
		case ReleaseType.Preload:
			if (www != null && www.isDone)
			{
                if (www.assetBundle != null)
				    www.assetBundle.Unload(false);
				www.Dispose();
				www = null;
			}
			break;
		case ReleaseType.None:
		default:
			break;
		}
		#endregion
	}
	
	/// <summary>
	/// 返回被加载完毕的asset实例
	/// </summary>
	public UnityEngine.Object GetPrefab()
	{
		return prefab;
	}
	
	public UnityEngine.Object GetObject()
	{
		// Instantiates the prefab once and returns that same instance on later calls.
		if (gameobject == null && prefab != null)
		{
			gameobject = (UnityEngine.Object)GameObject.Instantiate(prefab);
		}
		return gameobject;
	}
	
	/// <summary>
	/// 返回当前读取进度
	/// </summary>
	public float LoadProgress()
	{
		if (loadCompleted)
		{
			return 1f;
		}
		
		float progress = 0;
		if (www != null)
		{
			//载入AB包占50%
            progress += www.progress * 0.5f;
		}
		
		//载入依存资源占50%
		int count = dependencyList.Count;
		float dps = 0;
		if (count > 0)
		{
			for (int i = 0; i < count; i++)
			{
				dps += dependencyList[i].GetProgress();
			}
			dps /= count;
		}
        progress += dps * 0.5f;
		return progress;
	}
	
	/// <summary>
	/// 销毁时调用
	/// </summary>
	public void Dispose()
	{
		for (int i = 0; i < dependencyList.Count; i++)
		{
			ResourceManager.Instance.UnloadAssetBundleCell(dependencyList[i]);
		}

		notifyList.Clear();
		dependencyList.Clear();


		if (prefab != null)
		{
			prefab = null;
		}
		
		// A WWW that is not done yet is left as it is.
		if (www != null && www.isDone)
		{
            if (www.assetBundle != null)
			    www.assetBundle.Unload(false);
			www.Dispose();
			www = null;
		}

		if (ResourceManager.debug)
			DebugEx.LogFormatted("release resource:{0}", resName);
	}
}
