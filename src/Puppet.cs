using UnityEngine;
using PathologicalGames;
using Debuger = DebugEx;

/// <summary>
/// 人偶(木偶)，召唤出来的物体
/// Compoents: FightableCharacter, 属性由 PuppetData 表提供 
/// 继承FightableCharacter 因为 需要选择这个对象、显示头顶名字和Team颜色、显示hp，他们都是从FC继承来的。
/// </summary>
public class Puppet : FightableCharacter
{
	/// <summary>
	/// Faction and team follow the owner while one is set, so a summoned puppet fights on its
	/// owner's side.
	/// </summary>
	public override Faction faction
	{
		get { return owner ? owner.faction : base.faction; }
	}

	public override int characterTeam
	{
		get { return owner ? owner.characterTeam : base.characterTeam; }
	}

	/// <summary>
	/// 人偶的主人
	/// </summary>
	public FightableCharacter owner
	{
		get;
		private set;
	}

	public override bool canFallOnDead
	{
		get { return true; }
	}

	// Unit's owner will affect on him.
	public override bool ignoreNextSkillEnhancementUpdate
	{
		get { return true; }
	}

	private bool dieWithOwner;
	public void Setup( PuppetData data, FightableCharacter owner, bool dieWithOwner )
	{
		this.owner         = owner;
		this.dieWithOwner  = dieWithOwner;	// 是否随主人一起死, 如果启用，则在主人死亡时将会被杀死
		// With no data only owner and dieWithOwner are set; stats, subordinate registration and
		// the death hook are all skipped.
		if ( data == null )
			return;
		this.level         = owner.level;	// 等级也是随主人。
		// Stats scale from the owner; e.g. owner max HP 1000 with hpOfOwner 0.3 gives 300, and
		// weight 50 gives a flinch factor of 0.5.
		this.maxHP         = owner.maxHP * data.hpOfOwner;	// 最大HP通过主人MaxHP数值，乘以一定的比例。
		this.attack        = owner.attack * data.attackOfOwner; // 攻击力也通过主人的攻击力，乘以一定比例。
		this.flinchFactor  = (int)data.weight * 1e-2f;// 重量即后退反应系数
		this.curHP         = maxHP;

		// SE NSE数据初始化
		nextSkillEnhancement.Reset();
		if ( owner )
		{
			// 如果关联了owner，则自动添加 到owner的从属Unit 列表。
			// 删除时有 RemoveSubordinate
			owner.AddSubordinate( this );
			// This handler must be taken off in OnDespawned, or a pooled puppet could be killed by
			// an old owner's death.
			owner.onDead += OnOwnerDead;

			// Follow owner's next skill enhancement data if enabled
			if ( owner.IsNextSkillValidInCurrentState() )
				nextSkillEnhancement.CopyFrom( owner.nextSkillEnhancement );
		}

		// 添加到 CM Units
		CharacterManager.AddCharacter( gameObject, true );
	}

	private void OnOwnerDead( FightableCharacter attacker )
	{
		if ( dieWithOwner )
			Kill();
	}

	public override void AddSubordinate( Character sub )
	{
		// Subordinates are handed up to the owner so the whole chain is kept by the top character.
		if ( owner )
			owner.AddSubordinate( sub );
		else
			base.AddSubordinate( sub );
	}

	protected override void Awake()
	{
		base.Awake();

		// Always draw the floating character info.
		isFloatingCharInfoEnabled = true;

		// 同步身份完全受主人控制
		syncAgent.enableMandatorySync = false;
	}

	protected override void Start()
	{
		base.Start();

		// 剧情测试Add到Manager中
		if ( ZENVOVIO.GameManager.Instance.inTestScene )
		{
			CharacterManager.AddCharacter( gameObject, false );
		}
	}

	protected override void OnSpawned( PathologicalGames.SpawnPool pool )
	{
		base.OnSpawned( pool );
	}

	protected override void OnDespawned( PathologicalGames.SpawnPool pool )
	{
		base.OnDespawned( pool );

		// rm master 
		if ( owner )
		{
			owner.RemoveSubordinate( this );
			owner.onDead -= OnOwnerDead;
		}

		// CM Units rm 与 AddCharacter 对应
		// 如果有对应到 CM， AddCharacter 则需要仔细确认 RemoveCharacter 的调用逻辑。
		CharacterManager.RemoveCharacter( gameObject );
	}

	public override void OnDeadStateEnd()
	{
		// 版本已支持对象池，且该单位在对象池中，则调用对象方法回收自己
		if ( PoolManager.Pools.ContainsKey( "Puppet" ) && PoolManager.Pools[ "Puppet" ].IsSpawned( gameObject.transform ) )
		{
			PoolManager.Pools[ "Puppet" ].Despawn( gameObject.transform );
		}
		// 没有 对象池 or 不在对象池中 直接回收。
		else
		{	
			if ( owner )
			{
				owner.RemoveSubordinate( this );
				owner.onDead -= OnOwnerDead;
			}
			CharacterManager.RemoveCharacter( gameObject );
			Destroy( gameObject );
		}
	}

	public override FightableCharacter GetOwner()
	{
		// Walks up through owners so the top owner is returned for chained summons.
		return owner != null ? owner.GetOwner() : base.GetOwner();
	}

	public override CharacterSyncAgent.Role CalcNetworkRole()
	{
		if ( owner && Singleton<BattleManager>.Instance.IsInBattleStage() )
		{
			return owner.CalcNetworkRole();
		}
		return base.CalcNetworkRole();
	}
}
