/*
 * Requests a walk to an NPC. Run, added to the button's clicks when autoBindButton is set, only
 * raises a flag. The next LateUpdate then stops the local player's current movement and broadcasts
 * OnMoveToNpc with enableUIName and npcName. RunImmediately does the same work at once.
 */
using UnityEngine;

public class UIMoveToNpc : MonoBehaviour
{
    public string npcName;
    public string enableUIName;
    public bool autoBindButton = true;
    private bool isDirty;

    private void Awake()
    {
        if (autoBindButton)
        {
            var btn = GetComponent<UIButton>();
            if (btn != null)
            {
                btn.onClick.Add(new EventDelegate(Run));
            }
        }
    }

    void LateUpdate()
    {
        if (isDirty)
        {
            isDirty = false;
            if (CharacterManager.selfPlayer)
            {
                CharacterHelper.StopMove(CharacterManager.selfPlayer.name);
            }
            Messenger.Broadcast<string, string>("OnMoveToNpc", enableUIName, npcName);
        }
    }

    public void Run()
    {
        // Several calls in one frame produce one broadcast, because LateUpdate clears the flag
        // before sending.
        isDirty = true;
    }

    public void RunImmediately()
    {
        if (CharacterManager.selfPlayer)
        {
            CharacterHelper.StopMove(CharacterManager.selfPlayer.name);
        }
        Messenger.Broadcast<string, string>("OnMoveToNpc", enableUIName, npcName);
    }
}
