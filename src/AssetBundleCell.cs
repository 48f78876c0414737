using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks one asset bundle and the resources waiting on it. refCount counts every AddResource call,
/// whether or not loading has finished.
/// </summary>
public class AssetBundleCell : IDisposable {

	public string	cellName;
	public int  	refCount;	// 引用计数
	
	public bool  	loadedOrFail;

	public string 	fpath;
	public WWW 		www;
	public AssetBundle				ab;
	private UnityEngine.Object		prefab;
	public List<Resource>			resourceList 	= new List<Resource>();

	public AssetBundleCell(string assetbundleName,Resource resource)
	{
		cellName 			= assetbundleName;

		
		refCount		    = 0;
		
		loadedOrFail		= false;
		
		fpath 				= ResourcePathUtil.GetDependencyPath(assetbundleName,resource);
	}

	// 资源管理
	public void AddResource(Resource res)
	{
		// Only resources added before loading ends are queued and made to wait. Once loaded, later
		// callers get only a reference-count increase.
		if(!loadedOrFail){
			resourceList.Add(res);// 将 Resource 添入 resourceList 集合.
			// 当前可用资源数量
			res.waitCount++;
		}
		// 引用计数1
		refCount++;
	}

	// 获取加载进度
	public float GetProgress()
	{
		if(www!=null){
			return www.progress;
		}
		// Progress reads 0 until www has been assigned.
		return 0f;
	}
	   
	// 销毁 www 对象
	// 销毁 assetbundle对象 
	public void Dispose()
	{
		// www :A class for communicating with web servers.  
		if(www!=null && www.isDone){
			
			if(ab!=null){
				// Clearing ab here means the block below unloads ab only when www was absent or
				// not yet done.
				ab 		= null;
			}
			
			// Asset bundle object.
			if(www.assetBundle!=null){
				www.assetBundle.Unload(false);
			}
			www.Dispose();
			www 	= null;
		}
		
		if(ab!=null){
		 	// Unload(false) frees the bundle but keeps assets already loaded from it alive.
		 	ab.Unload(false);
		  	ab 			= null;
		}
		
		if(ResourceManager.debug)
		{
			DebugEx.LogFormatted("release cell:{0}",cellName);
		}
	}

	// 加载结束
	// 将 Resource 对象中相应变量  waitCount 数量减1，
	// 并告之 Resource 执行 CheckLoadCompleted()
	public void LoadCompleted()
	{
		// The flag is set before waiters are released, so an AddResource triggered from
		// CheckLoadCompleted will not queue again.
		loadedOrFail 	= true;
		foreach (var res in resourceList) {
			res.waitCount--;
			res.CheckLoadCompleted();
		}
	}
}
