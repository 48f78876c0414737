using UnityEngine;

/// <summary>
/// Collects the local player's battle input (the battle UI's buttons and the move joystick) and
/// lets states and triggers poll it. A key stays down from its KeyDown until its KeyUp or
/// ClearBattleKeys.
/// </summary>
public class InputManager
{
    private static InputManager instance;

    public static InputManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new InputManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// The joystick's move direction on the ground plane; zero while the stick is released.
    /// </summary>
    public Vector3 MoveDir { get; set; }

    private BattleKeyState[] keyStates = new BattleKeyState[(int)BattleKeyType.KeyCount];

    private InputManager()
    {
        MoveDir = Vector3.zero;
        ClearBattleKeys();
    }

    public BattleKeyState GetBattleKeyState(bool pressed)
    {
        return pressed ? BattleKeyState.KeyDown : BattleKeyState.KeyUp;
    }

    public void OnBattleKey(BattleKeyType key, BattleKeyState state)
    {
        keyStates[(int)key] = state;
    }

    public bool IsBattleKeyDown(BattleKeyType key)
    {
        return keyStates[(int)key] == BattleKeyState.KeyDown;
    }

    public bool IsBattkeKeyInState(BattleKeyType key, BattleKeyState state)
    {
        return keyStates[(int)key] == state;
    }

    /// <summary>
    /// True while the move stick is held in some direction.
    /// </summary>
    public bool IsDirectionArrowDown()
    {
        return IsBattleKeyDown(BattleKeyType.Move) && MoveDir != Vector3.zero;
    }

    /// <summary>
    /// Releases every key, e.g. when the battle UI closes or the player is locked, so no key stays
    /// held without its release.
    /// </summary>
    public void ClearBattleKeys()
    {
        for (int i = 0; i < keyStates.Length; ++i)
        {
            keyStates[i] = BattleKeyState.KeyUp;
        }
    }
}
