/*
 * Each time it is enabled, clears the label and requests the NPC text for textID, filling the
 * label when the callback delivers it.
 */
using UnityEngine;

public class NPCTextLoader : MonoBehaviour
{
    public string textID;

    void OnEnable()
    {
        UILabel lable = GetComponent<UILabel>();
        if (lable != null)
        {
            // Clearing first keeps stale text from showing while the request is pending.
            lable.text = string.Empty;
            UIDataManager.GetNPCText(textID, delegate(string text)
                {
                    lable.text = text;
                });
        }
    }
}
