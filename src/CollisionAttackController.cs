/*
 * Records which kinds of collider an attack box has touched, as bits in collisionMask, for attacks
 * that must probe for collisions after launch. Each trigger first goes through the base handler
 * and then ORs in the bit whose enum name matches the collider's layer name. Reset clears the mask
 * so the controller can be reused.
 */
using UnityEngine;

/// <summary>
/// 碰撞攻击控制器。
/// 用于处理那些攻击后需要试探是否有碰撞的攻击，例如刀气。
/// </summary>
public class CollisionAttackController : CharacterAttackController 
{
	/// <summary>
	/// Bit i is set as 1&lt;&lt;i, where i is the name's index in Enum.GetNames, which lists names
	/// in value order. This lines up only while the values stay consecutive powers of two starting
	/// at 1.
	/// </summary>
	[System.FlagsAttribute]
	public enum CollisionMask
	{
		Player = 1,
		Monster = 2,
		GPE = 4,
		GPEBreakable = 8,
		Ground = 16,
		Scene = 32,
		Pet = 64,
		Puppet = 128,
	}
	
    /// <summary>
    /// 检测类型
    /// </summary>
    public CollisionMask collisionMask
    {
        get;
        private set;
    }

    /// <summary>
    /// 列名缓存
    /// </summary>
    private static string[] collisionMaskNames = System.Enum.GetNames( typeof(CollisionMask) );

    /// <summary>
    /// 复用
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        collisionMask = 0;
    }

    /// <summary>
    /// 检测到碰撞
    /// </summary>
    public override void OnAttackBoxTriggered(CharacterAttackBox attackBox, Collider other)
    {
		base.OnAttackBoxTriggered( attackBox, other );
		
		var character = other.GetComponentInParent<FightableCharacter>();
		// A bit is recorded when the collider has no FightableCharacter parent, such as ground or
		// scene geometry. It is also recorded when that character lacks IgnoreAttackDetection and
		// is hostile to the owner.
		if( character == null || 
			( !character.ContainsStatus( CharacterStatusMask.IgnoreAttackDetection ) && 
			FactionManager.Instance.IsAgainstFaction(owner, character) ) )
        {
            for (int i = 0; i < collisionMaskNames.Length; ++i )
            {
                // The layer's name must exactly equal an enum member name. Only the first match is
                // ORed in.
                if ( other.gameObject.layer == LayerMask.NameToLayer(collisionMaskNames[i]) )
                {
                    collisionMask |= (CollisionMask)(1<<i);
                    break;
                }
            }
        }
    }
}
