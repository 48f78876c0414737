/*
 * On Start, spawns an ore point prefab as a child and hooks its trigger and dig callbacks. On the
 * host client, each callback rolls its probability and sends an "OrePointCommand" room message
 * carrying a stage event name. Every loader that receives that message rebroadcasts the name
 * locally as "OnStageEvent". Because only the host rolls, all clients see the same outcome.
 */
using UnityEngine;

public class OrePointLoader : MonoBehaviour
{
  public GameObject orePointPrefab;
  public int oreRewardID;
  public string stageEventOnTriggered;
  public string stageEventOnDigged;
  public float eventProbabilityOnTriggered = 1F;
  public float eventProbabilityOnDigged = 1F;
  
  private OrePoint orePoint;
  
  public OrePointLoader()
  {
  }

  void Awake()
  {
    // Registered in Awake and removed in OnDestroy with the same handler, so a destroyed loader
    // stops receiving room messages.
    Messenger.AddListener<CustomRoomMessage>("OnReceiveCustomRoomMessage", OnReceiveCustomRoomMessage);
  }

  void OnDestroy()
  {
    Messenger.RemoveListener<CustomRoomMessage>("OnReceiveCustomRoomMessage", OnReceiveCustomRoomMessage);
  }

  void Start()
  {
    if (orePointPrefab)
    {
      GameObject orePointObj = (GameObject)GameObject.Instantiate(orePointPrefab);
      
      orePointObj.transform.AttachToParent(transform, true);
      
      orePoint = orePointObj.GetComponent<OrePoint>();
      
      if (orePoint)
      {
        orePoint.onTriggered = OnOrePointTriggered;
        orePoint.onDigged = OnOrePointDigged;
      }
    }
  }

  void OnOrePointTriggered()
  {
    if (CharacterSyncManager.Instance.isHostClient)
    {
      if (MathHelper.TestRatio(eventProbabilityOnTriggered))
      {
        CharacterSyncManager.Instance.SendCustomRoomMessage("OrePointCommand", stageEventOnTriggered);
      }
    }
  }
  
  void OnOrePointDigged()
  {
    // The reward broadcast is local and is not limited to the host, unlike the stage events below.
    if (oreRewardID > 0)
    {
      Messenger.Broadcast<int>("OnOrePointDigged", oreRewardID);
    }
    
    if (CharacterSyncManager.Instance.isHostClient)
    {
      if (MathHelper.TestRatio(eventProbabilityOnDigged))
      {
        CharacterSyncManager.Instance.SendCustomRoomMessage("OrePointCommand", stageEventOnDigged);
      }
    }
  }

  void OnReceiveCustomRoomMessage(CustomRoomMessage data)
  {
    if (data.type == "OrePointCommand")
    {
      Messenger.Broadcast<string>("OnStageEvent", data.message);
    }
  }
}
