/*
 * Carries a projectile's launch context: owner, target, the target's position at launch, the
 * owner's state name and weapon slot, and copies of the owner's enhancements. Setup must run after
 * spawning; it fills this context, adds a Projectile component and registers the object with its
 * owner, while OnDestroy unregisters it. The overridden getters let attack code read the state
 * name and enhancements from this snapshot rather than from the owner's current state.
 */
using UnityEngine;
using Debuger = DebugEx;

public class ProjectileController : CollisionAttackController
{
	public ProjectileController()
	{
		// Both objects are created here so that Setup can Reset and refill them without null
		// checks.
		attackingEnhancement = new CharacterEnhancement();
		nextSkillEnhancement = new NextSkillEnhancement();
	}

	public override HitOnInfo GetHitOnInfo()
	{
		// Uses this projectile's own hit info when it is valid, and otherwise the base
		// controller's.
		return hitOnInfo.isValid ? hitOnInfo : base.GetHitOnInfo();
	}

	public override HitOnInfo GetHitOnInfoOnParried()
	{
		return hitOnInfoOnParried.isValid ? hitOnInfoOnParried : base.GetHitOnInfoOnParried();
	}

	public Projectile projectile
	{
		get;
		private set;
	}

	public FightableCharacter target
	{
		get;
		private set;
	}

	public Vector3 targetInitPos
	{
		get;
		private set;
	}

	public string characterStateName
	{
		get;
		private set;
	}

	public int characterWeaponSlot
	{
		get;
		private set;
	}

	public CharacterEnhancement attackingEnhancement
	{
		get;
		private set;
	}

	public NextSkillEnhancement nextSkillEnhancement
	{
		get;
		private set;
	}

	// 如果该 projectile 是以 initObject 为模板 由工厂路径生成的， 则在此缓存下该特殊的初始物体。
	public GameObject initObject
	{
		get;
		private set;
	}

	public void Setup( FightableCharacter owner, FightableCharacter target, Vector3 targetInitPos, string characterStateName, int weaponSlot, GameObject initObject )
	{
		this.owner              = owner;
		this.target             = target;
		this.targetInitPos      = targetInitPos;
		this.characterStateName = characterStateName;
		this.characterWeaponSlot = weaponSlot;
		this.projectile         = gameObject.AddComponentSafe<Projectile>();
		// ProjectileState passes the prefab this object was instantiated from, which lets the
		// owner find and remove projectiles made from the same prefab.
		this.initObject			= initObject;

		// Reset comes before Merge so the result holds only the owner's enhancement at launch, not
		// values left by an earlier Setup.
		attackingEnhancement.Reset();
		attackingEnhancement.Merge( owner.attackingEnhancement );

		// The owner's next-skill enhancement is copied only when it applies to the owner's current
		// state; otherwise the projectile carries a reset one.
		if ( owner.IsNextSkillValidInCurrentState() )
			nextSkillEnhancement.CopyFrom( owner.nextSkillEnhancement );
		else
			nextSkillEnhancement.Reset();

		owner.AddProjectile(this.gameObject);
	}

	public void ResetTarget(FightableCharacter target)
	{
		this.target = target;
	}

	protected override void OnDestroy()
	{
		if ( owner != null )
		{
			owner.RemoveProjectile( gameObject );
		}
		base.OnDestroy();
	}

	public override string GetCurrentCharacterStateName()
	{
		return characterStateName;
	}

	public override CharacterEnhancement GetAttackingEnhancement()
	{
		return attackingEnhancement;
	}

	public override NextSkillEnhancement GetNextSkillEnhancement()
	{
		return nextSkillEnhancement;
	}
}
