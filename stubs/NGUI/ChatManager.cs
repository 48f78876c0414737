// Stand-in for the HUD Text add-on's example ChatManager (Tasharen): the chat window that knows its participants; no chat input arrives.
using System.Collections.Generic;
using UnityEngine;

public class ChatManager : MonoBehaviour
{
    public static ChatManager instance;

    List<ChatParticipant> participants = new List<ChatParticipant>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void AddParticipant(ChatParticipant participant)
    {
        if (!participants.Contains(participant)) participants.Add(participant);
    }
}
