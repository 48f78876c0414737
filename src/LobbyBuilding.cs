/*
 * On Awake, broadcasts this building together with its HudTextPivot child, or its own transform
 * when that child is missing, for placing a name label.
 */
using UnityEngine;

public class LobbyBuilding : MonoBehaviour
{
    public string buildingName;
    public string buildingNameLocalizeKey;

    void Awake()
    {
        Transform hudTextPivotTr = transform.FindChild("HudTextPivot"); // 置頂顯示名稱的位置
        if (hudTextPivotTr == null)
            hudTextPivotTr = transform;

        Messenger.Broadcast<GameObject, Transform>("OnAddBuildingHudText", gameObject, hudTextPivotTr);
    }
}
