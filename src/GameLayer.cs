/*
 * Gathers string constants for object tags and layer names, plus properties that turn each layer
 * name into its layer index. GameTag and GameLayer.Name hold only compile-time strings, while
 * GameLayer.ID looks each index up from the project's layer settings on every read.
 */
using UnityEngine;

/// <summary>
/// Tag strings here must match the tags defined in the project's tag settings character for
/// character.
/// </summary>
public class GameTag
{
    public const string Player = "Player";
    public const string Monster = "Monster";
    public const string Puppet = "Puppet";
    public const string SceneMusic = "SceneMusic";
    public GameTag() { }
}

public class GameLayer
{
    public GameLayer() { }

    /// <summary>
    /// Being const, these names work in switch cases and attributes. ID repeats the same literals
    /// instead of using them, so renaming a layer means changing both places.
    /// </summary>
    public class Name
    {
        public const string Default = "Default";
        public const string PlayerRush = "PlayerRush";
        public const string MonsterRush = "MonsterRush";
        public const string Player = "Player";
        public const string Monster = "Monster";
        public const string Pet = "Pet";
        public const string GPE = "GPE";
        public const string GPEBreakable = "GPEBreakable";
        public const string Pickable = "Pickable";
        public const string AttackBox = "AttackBox";
        public const string AttackBoxGPE = "AttackBoxGPE";
        public const string Ground = "Ground";
        public const string Scene = "Scene";
        public const string Wall = "Wall";
        public const string UI = "UI";
        public const string UIMed1 = "UIMed1";
        public const string UIMed2 = "UIMed2";
        public const string UITop = "UITop";

        public Name() { }
    }

    /// <summary>
    /// Each property calls LayerMask.NameToLayer on every read, so every read costs a string
    /// lookup. Code in hot loops can keep the result in a variable. NameToLayer yields -1 for a
    /// name the project does not define.
    /// </summary>
    public class ID
    {
        public ID() { }

        /// <summary>
        /// The result is a layer number from 0 to 31, not a mask. Build a mask with 1 &lt;&lt;
        /// index: index 8 gives 256.
        /// </summary>
        public static int Default { get { return LayerMask.NameToLayer("Default"); } }
        public static int PlayerRush { get { return LayerMask.NameToLayer("PlayerRush"); } }
        public static int MonsterRush { get { return LayerMask.NameToLayer("MonsterRush"); } }
        public static int Player { get { return LayerMask.NameToLayer("Player"); } }
        public static int Monster { get { return LayerMask.NameToLayer("Monster"); } }
        public static int Pet { get { return LayerMask.NameToLayer("Pet"); } }
        public static int GPE { get { return LayerMask.NameToLayer("GPE"); } }
        public static int GPEBreakable { get { return LayerMask.NameToLayer("GPEBreakable"); } }
        public static int Pickable { get { return LayerMask.NameToLayer("Pickable"); } }
        public static int AttackBox { get { return LayerMask.NameToLayer("AttackBox"); } }
        public static int AttackBoxGPE { get { return LayerMask.NameToLayer("AttackBoxGPE"); } }
        public static int Ground { get { return LayerMask.NameToLayer("Ground"); } }
        public static int Scene { get { return LayerMask.NameToLayer("Scene"); } }
        public static int Wall { get { return LayerMask.NameToLayer("Wall"); } }
        public static int UI { get { return LayerMask.NameToLayer("UI"); } }
        public static int UIMed1 { get { return LayerMask.NameToLayer("UIMed1"); } }
        public static int UIMed2 { get { return LayerMask.NameToLayer("UIMed2"); } }
        public static int UITop { get { return LayerMask.NameToLayer("UITop"); } }
    }
}
