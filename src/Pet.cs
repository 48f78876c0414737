/*
 * Defines a pet character whose faction, team, battle network role and top-level owner follow its
 * owner. Its combat stats come from PetData. SetSuperior leads to Setup, which binds the owner,
 * places the pet at a born point around the owner, takes the player's current pet data and refills
 * HP. Setup then registers the pet with CharacterManager, and OnDestroy unregisters it.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MoveAgentAI))]
public class Pet : FightableCharacter
{
  private FightableCharacter owner_;
  private PetData petData_;

  public PetPointProvider bornPoint;

  protected override void Awake()
  {
    base.Awake();

    // Gives the stat getters an object to read before Setup provides the player's data.
    this.petData_ = new PetData();
    this.isFloatingCharInfoEnabled = true;
    
    // 必须在Awake中完成Character的注册
    this.InitCharacter();
  }
  
  public override Faction faction
  {
    get
    {
      // Without an owner, the pet keeps its own faction; characterTeam falls back the same way.
      return this.owner ? this.owner.faction : base.faction;
    }
  }
  
  public override int characterTeam
  {
    get
    {
      return this.owner ? this.owner.characterTeam : base.characterTeam;
    }
  }

  public override EncryptedFloat maxHP
  {
    get
    {
      return this.petData.maxHP;
    }
  }

  public override EncryptedFloat attack
  {
    get
    {
      return this.petData.attack;
    }
  }

  public override EncryptedFloat defence
  {
    get
    {
      return this.petData.defence;
    }
  }

  public override EncryptedFloat toughness
  {
    get
    {
      return this.petData.toughness;
    }
  }
  
  public FightableCharacter owner
  {
    get
    {
      return this.owner_;
    }
    private set
    {
      this.owner_ = value;
    }
  }

  public PetData petData
  {
    get
    {
      return this.petData_;
    }
    private set
    {
      this.petData_ = value;
    }
  }

  public override void SetSuperior (Character sup)
  {
    base.SetSuperior (sup);
    
    // sup must be non-null, since its gameObject is read directly.
    Setup(sup.gameObject);
  }
  
  public void Setup(GameObject ownerObj)
  {
    this.owner = ownerObj.GetComponent<FightableCharacter>();
    // On failure, Setup returns before placement, data assignment and registration.
    if (this.owner == null)
    {      
      DebugEx.LogErrorFormatted("Cannot find {0} for {1} from its owner object [{2}]", typeof(FightableCharacter), GetType(), ownerObj.name);
      return;
    }
    
    bornPoint.Setup(this, this.owner);

    // 重新计算位置
    ResetPosition();
    
    Player player = this.owner as Player;
    
    if (player != null)
    {
      // Stats are read from this PetData from now on, so it must be assigned before the HP refill
      // below reads maxHP.
      petData_ = player.playerData.currentPetData;
      
      // 根据玩家ID来命名实例，方便调试
      this.name += Convert.ToString(player.playerData.playerID);
      
      // 加载的时候将当前HP设置成最大HP
      this.curHP = this.maxHP;
    }
    
    // 加入角色缓存
    CharacterManager.AddCharacter(this.gameObject, true);
  }
  
  public void ResetPosition()
  {
    // The offset from CalcPoint is added in world space without being rotated by the owner.
    Vector3 point = bornPoint.targetTr.position + bornPoint.CalcPoint();
    moveAgent.TeleportAnyway(point);
    
    moveAgent.LookTo(bornPoint.targetTr.forward);
  }
  
  protected override void Update()
  {
    base.Update();
  }
  
  protected override void OnDestroy()
  {
    CharacterManager.RemoveCharacter(this.gameObject);
    
    base.OnDestroy();
  }

  /// <summary>
  /// 升级后的效果
  /// </summary>
  public void OnLevelUp()
  {
    this.curHP = this.maxHP;
  }

  public override CharacterSyncAgent.Role CalcNetworkRole()
  {
    // 战斗场景中宠物的网络角色跟随主人
    if (owner && Singleton<BattleManager>.Instance.IsInBattleStage())
    {
      return owner.CalcNetworkRole();
    }
    
    return base.CalcNetworkRole();
  }
  
  public override FightableCharacter GetOwner ()
  {
    // Walks up the chain, so a pet owned by a character that has an owner reports that top-level
    // owner.
    return this.owner != null ? this.owner.GetOwner() : base.GetOwner();
  }
}
