/*
 * Holds the world-map scene references and moves this object or swaps cameras for script callers.
 * Awake publishes the component as Instance. InitMap records the roots and finds the two edge
 * markers, and Start then caches the transform and turns the markers into a bounding box. So
 * InitMap, or inspector values, must come before Start, and the tweened SetCameraRootPos can only
 * run after Start has set myTransform.
 */
using UnityEngine;
using System;
using LuaInterface;
using DG.Tweening;


public class WorldMap : MonoBehaviour {


	
	public Transform mapRoot=null;
	public Transform edgeTopLeft=null;
	public Transform edgeBottomRight=null;
	
	public Transform cameraRoot=null;
	public Transform npcCameraRoot=null;
	public Transform myTransform=null;
	
	public float camLerpTime=0.3f;
	
	[SerializeField] Camera mainCamera=null;


	
	public float iniCamDistance{get{return 10f;}}
	public float iniCamBackward{get{return 11f;}}


	Vector3 camLastPos=Vector3.zero;
	Vector3 camCenterPos=Vector3.zero;
	Vector3 camOffSet=Vector3.zero;

	
	Vector3 camEdgeMin=Vector3.zero;
	Vector3 camEdgeMax=Vector3.zero;


	static WorldMap instance;

	public static WorldMap Instance {get{return instance;}}

	public Transform[] stages {get;private set;}


	public void InitMap(string atlasName,Transform mapRoot,Transform npcCameraRoot)
	{
		this.mapRoot=mapRoot;
		this.npcCameraRoot=npcCameraRoot;
		
		string rootStr=atlasName+"/world";
		
		// With atlasName "Forest", this searches mapRoot for "Forest/world/edgeTopLeft"; if that
		// child is missing, the lookup yields null and this line throws.
		edgeTopLeft=mapRoot.FindChild( rootStr+"/edgeTopLeft").transform;
		edgeBottomRight=mapRoot.FindChild( rootStr+"/edgeBottomRight").transform;
	}
	
	void Awake ()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{	
		NGUITools.SetLayer( gameObject,LayerMask.NameToLayer("World"));

	
		myTransform=transform;


		HandleMapCamera();
		
	}
	

	void HandleMapCamera()
	{
		
		// The markers may sit in either corner. For markers at (-5,3) and (7,-2), camEdgeMin is
		// (-5,-2,0) and camEdgeMax is (7,3,0); z is dropped.
		camEdgeMin= new Vector3(Mathf.Min(edgeTopLeft.position.x, edgeBottomRight.position.x), Mathf.Min(edgeTopLeft.position.y, edgeBottomRight.position.y), 0);
		camEdgeMax= new Vector3(Mathf.Max(edgeTopLeft.position.x, edgeBottomRight.position.x), Mathf.Max(edgeTopLeft.position.y, edgeBottomRight.position.y), 0);
		
	}
	
	
	public void UpdateCamera()
	{

	
	}


	public bool SetCameraRootPos(Transform trans)
	{
		// Only the target's y is copied; the root keeps its own x and z, and the call always
		// reports true.
		cameraRoot.position=new Vector3(cameraRoot.position.x,trans.position.y,cameraRoot.position.z);

		return true;
	}

	public bool SetCameraRootPos(Transform trans,LuaFunction func)
	{
		if ( func!=null )
		{camCenterPos =CameraUtil.CameraOnScreen(trans.position+trans.up * trans.localScale.y * 0.7f, camOffSet,mainCamera);

			camLastPos = mainCamera.transform.position;
			// Completing the running tween before killing it lets a previous OnComplete call its
			// Lua function before the new move starts.
			myTransform.DOKill(true);
			myTransform.DOMove(camCenterPos, camLerpTime).OnComplete(()=>{
				func.Call();
			});
			
			return true;
		}



		return false;
		
		
	}
	
	public Transform PickStage()
	{
		// The ray starts at NGUI's last world hit point and points down negative z, so the first
		// collider behind it is returned, or null.
		Vector3 pos=UICamera.lastWorldPosition;
		
		Ray ray = new Ray(pos, Vector3.back);
		
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit))
		{
			return hit.collider.transform;
			
		}
		else
		{
			return null;
		}
		
	}


	public void ZoomCameraFrom(float fromY,float destY,Action callback)
	{

	}
	
	public void ZoomCameraTo(float fromY,float distance,Action callback)
	{
		
	}

	public void ZoomCameraBack(float distance,Action callback)
	{
	}

	public void EnableNPCCamera(Transform trans)
	{

		mainCamera.gameObject.SetActive(false);

		npcCameraRoot.gameObject.SetActive(true);
		// The NPC camera root stays parented under the last target after DisableNPCCamera; only
		// its active state is reverted.
		npcCameraRoot.parent=trans;
		npcCameraRoot.localPosition=Vector3.zero;

	}

	public void DisableNPCCamera()
	{
		mainCamera.gameObject.SetActive(true);
		
		npcCameraRoot.gameObject.SetActive(false);
	}

	public void ShowSelEffect(Transform trans)
	{
	}
	

	public void SetGameObjectPosition(string path,Vector3 pos)
	{
		mapRoot.FindChild(path).position=pos;

	}
	
	public GameObject GetGameObject(string path)
	{
		
		
		return mapRoot.FindChild(path).gameObject;
	}
}
