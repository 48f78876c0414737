/*
 * Turns on-screen joystick and rotator input into battle input. Joystick start and end become Move
 * key-down and key-up events, joystick axes become a camera-relative move direction on
 * InputManager, and rotator drags turn the main camera. Lock blocks these handlers, and selecting
 * any UI object outside an exception list stops both controls. SetMoveSpeedBonus scales the self
 * player's move speed from a base value remembered across calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Names of UI objects whose selection does not stop movement: every battle key name plus the
    /// fixed names listed here, built once per type.
    /// </summary>
    private static List<string> exceptions = new List<string>(BattleUI.battleKeyMap.Keys)
    {
        "GUI",

        "ReleaseMask",
        "JoystickArea",
        "RotationArea",
        "FirstMoveArea",
    };

    public static PlayerController Instance { get; private set; }

    public UIJoystick joystick { get; private set; }
    public UIRotator rotator { get; private set; }

    public bool locked { get; private set; }

    /// <summary>
    /// Below zero means no base speed has been captured yet; OnDestroy resets it so the next
    /// controller captures a fresh base.
    /// </summary>
    private static float orginalMoveSpeed = -1.0f;

    #region Unity interface
    void Awake()
    {
        Instance = this;

        this.locked = false;

        this.joystick = base.GetComponentInChildren<UIJoystick>();
        if (this.joystick)
        {
            this.joystick.onMoveStart = OnJoystickMoveStart;
            this.joystick.onMove = OnJoystickMove;
            this.joystick.onMoveEnd = OnJoystickMoveEnd;

            SetJoystickMode();
        }

        this.rotator = base.GetComponentInChildren<UIRotator>();
        if (this.rotator)
        {
            this.rotator.onRotate = OnRatate;
        }

        // This static event holds a reference to the handler, which is why OnDestroy unsubscribes
        // it.
        UICamera.onSelect += OnSelectUIObject;

        Messenger.AddListener("OnApplyPinJoystick", SetJoystickMode);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        UICamera.onSelect -= OnSelectUIObject;
        Messenger.RemoveListener("OnApplyPinJoystick", SetJoystickMode);

        orginalMoveSpeed = -1.0f;
    }

    void Update() { }
    #endregion

    private void SetJoystickMode()
    {
        if (this.joystick)
        {
            this.joystick.SetMode((UIJoystick.Mode)GameSettings.joystickMode);
        }
    }

    private void OnSelectUIObject(GameObject uiObj, bool state)
    {
        if (state)
        {
            if (uiObj && !exceptions.Contains(uiObj.name))
            {
                Stop();
            }
        }
    }

    public void Lock(bool locked)
    {
        if (locked)
        {
            Stop();
        }
        this.locked = locked;
    }

    public void Stop()
    {
        if (this.joystick)
        {
            this.joystick.Stop();
        }

        if (this.rotator)
        {
            this.rotator.Stop();
        }
    }

    public void OnJoystickMoveStart()
    {
        if (this.locked) return;

        InputManager.Instance.OnBattleKey(BattleKeyType.Move, BattleKeyState.KeyDown);
    }

    public void OnJoystickMove(Vector2 axis)
    {
        if (this.locked) return;
        // A zero axis returns early, leaving the previous MoveDir in place.
        if (axis == Vector2.zero) return;

        Vector3 moveDir;
        Camera mainCamera = Singleton<GameMainCamera>.Instance.camera;
        if (mainCamera)
        {
            // Camera forward and right are flattened to the ground plane, so pushing the stick up
            // moves the character along the direction the camera faces; an axis of (1,1) gives a
            // forward-right diagonal that is then normalised to length 1.
            moveDir
                = mainCamera.transform.forward.ClearYAndNormalize() * axis.y
                + mainCamera.transform.right.ClearYAndNormalize() * axis.x;
        }
        else
        {
            moveDir = new Vector3(axis.x, 0, axis.y);
        }
        moveDir.Normalize();

        if (CharacterManager.selfPlayer != null
            && CharacterManager.selfPlayer.ContainsStatus(CharacterStatusMask.Confusing))
        {
            // Under the Confusing status the direction is inverted, so pushing forward moves
            // backward.
            InputManager.Instance.MoveDir = -moveDir;
        }
        else
        {
            InputManager.Instance.MoveDir = moveDir;
        }
    }

    public void OnJoystickMoveEnd()
    {
        if (this.locked) return;

        InputManager.Instance.OnBattleKey(BattleKeyType.Move, BattleKeyState.KeyUp);

        InputManager.Instance.MoveDir = Vector3.zero;
    }

    public void OnRatate(Vector2 delta)
    {
        if (this.locked) return;

        Singleton<GameMainCamera>.Instance.Rotate2D(delta);
    }

    public void SetMoveSpeedBonus(float bonus)
    {
        Player player = CharacterManager.selfPlayer;
        if (player == null) return;

        var data = player.playerData;

        // The base is captured only on the first call, so bonuses do not compound. With a base of
        // 5, a bonus of 0.2 gives 6, and a later bonus of 0.5 gives 7.5 rather than 9.
        if (orginalMoveSpeed < 0f)
        {
            orginalMoveSpeed = (float)data.moveSpeed;
        }
        data.SetMoveSpeed(orginalMoveSpeed * (1f + bonus));
    }
}
