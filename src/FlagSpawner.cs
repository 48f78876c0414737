/*
 * Spawn instantiates the flag prefab under this spawner, initialises it with the given id and name
 * key, and records it in BattleManager. In the editor the spawner also draws a cube and a facing
 * ray.
 */
using UnityEngine;

public class FlagSpawner : MonoBehaviour 
{
    public GameObject prefab;
    public string flagNameID;

    void Awake()
    {
    }

    public void Spawn(int flagGuid)
    {
        // Nothing is spawned while there is no local player.
        if (CharacterManager.selfPlayer == null)
        {
            return;
        }

        GameObject flagGameObj = (GameObject)Instantiate(prefab);
        flagGameObj.transform.AttachToParent(transform, true);

        Flag flag = flagGameObj.GetComponent<Flag>();
        if (flag != null)
        {
            flag.Init(flagGuid, flagNameID);

            // 外部可能会在据点脚本上挂载一些用到flag id的脚本
            BattleManager.Instance.AddFlag(flagGuid, flag);
        }
    }
    
    private void OnDrawGizmos()
    {
        DrawGizmos(Color.yellow);
    }

    private void OnDrawGizmosSelected()
    {
        DrawGizmos(Color.white);
    }

    // 绘制据点的世界目标方向
    private void DrawGizmos(Color color)
    {
        Gizmos.color = color;
        Gizmos.matrix = transform.localToWorldMatrix;

        // 高度偏移
        if (!Physics.Raycast(transform.position, Vector3.down, 0.2f))
        {
            // Adding red tints the gizmo when no collider lies within 0.2 units below the spawner.
            Gizmos.color += Color.red;
        }

        Vector3 offset = Vector3.up * 0.25f;

        // Because Gizmos.matrix is localToWorldMatrix, the cube and the ray along local forward
        // follow the spawner's position and rotation.
        Gizmos.DrawCube(offset, Vector3.one * 0.5f);
        Gizmos.DrawRay(offset, Vector3.forward * 0.8f);
    }
}
