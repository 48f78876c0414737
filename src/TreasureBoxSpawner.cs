/*
 * Each Spawn call places at most one randomly chosen treasure box at this spawner's position. On
 * Awake the spawner finds its own entry in the stage's treasure box config, matched by GameObject
 * name, and parses the candidate boxes with their ratios. Spawn rolls a percentage and picks a
 * candidate by cumulative ratio. It then loads that box's prefab through ResourceManager,
 * instantiates it under this spawner, and passes on the box ID and this spawner's guid.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJson;

public class TreasureBoxSpawner : MonoBehaviour
{
    public class TreasureBoxInfo
    {
        public int id;
        /// <summary>
        /// A weight out of 100, used by the cumulative roll in CalcTreasureBoxToSpawn.
        /// </summary>
        public int ratio;

        public void From(JsonObject jo)
        {
            id = jo.GetInt("treasureBoxID");
            ratio = jo.GetInt("ratio");
        }
    }

    public class SpawnInfo
    {
        public string name;
        public List<TreasureBoxInfo> treasureBoxes = new List<TreasureBoxInfo>();

        public bool IsValid()
        {
            return treasureBoxes.Count > 0;
        }

        public void From(JsonObject jo)
        {
            name = jo.GetString("name");

            if (jo.ContainsKey("treasureBoxes"))
            {
                var list = jo["treasureBoxes"] as JsonArray;
                if (list != null)
                {
                    for (var i = 0; i < list.Count; i++)
                    {
                        var info = new TreasureBoxInfo();
                        info.From((JsonObject)list[i]);
                        treasureBoxes.Add(info);
                    }
                }
            }

            if (!IsValid())
            {
                DebugEx.LogErrorFormatted("Cannot find [{0}] for spawner [{1}]", "treasureBoxes", this.name);
            }
        }
    }

    public SpawnInfo spawnInfo { get; private set; }

    public int treasureBoxGuid { get; set; }

    void Awake()
    {
        spawnInfo = new SpawnInfo();

        JsonObject config = SceneManager.GetStageTreasureBoxConfig(Singleton<BattleManager>.Instance.stageID);
        if (config != null)
        {
            JsonArray spawners = config["spawners"] as JsonArray;
            // The match is by GameObject name, so spawners sharing a name all take the first
            // matching entry.
            JsonObject selfSpawner = spawners.Find(item => ((JsonObject)item).GetString("name") == this.name) as JsonObject;
            if (selfSpawner == null)
            {
                DebugEx.LogErrorFormatted("Connot find spawner [{0}]", this.name);
            }
            else
            {
                spawnInfo.From(selfSpawner);
            }
        }
    }

    public void Spawn()
    {
        // Without a self player, Spawn returns and no box is placed.
        if (CharacterManager.selfPlayer == null) return;

        if (!spawnInfo.IsValid()) return;

        //判断要产生什么宝箱
        TreasureBoxInfo gBoxInfo = CalcTreasureBoxToSpawn();
        if (gBoxInfo == null) return;

        //取得宝箱配置
        TreasureBoxData boxData = RewardManager.GetTreasureBoxData(gBoxInfo.id);
        if (boxData == null) return;

        // The box appears only when the prefab load completes, which may be after Spawn returns.
        ResourceManager.Instance.LoadTreasureBox(boxData.prefab, (res) => 
        {
            if (res.prefab != null)
            {
                GameObject boxGO = GameObject.Instantiate(res.prefab) as GameObject;
                CommonExtern.AttachToParent(boxGO.transform, this.transform, true);

                TreasureBox box = boxGO.GetComponent<TreasureBox>();
                if (box != null)
                {
                    box.Init(boxData.treasureBoxID);
                    // The guid is assigned after Init.
                    box.treasureBoxGuid = this.treasureBoxGuid;
                }
            }
            else
            {
                DebugEx.LogErrorFormatted("Cannot find prefab [{0}] for treasure box [{1}]", boxData.prefab, boxData.treasureBoxID);
            }
        });
    }
   
    /// <summary>
    /// The dice roll is 0 to 99. With ratios 30 and 50, rolls 0 to 29 pick the first box, rolls 30
    /// to 79 pick the second, and rolls 80 to 99 return null, so no box spawns. When the ratios sum
    /// to 100 or more, a box is always chosen.
    /// </summary>
    private TreasureBoxInfo CalcTreasureBoxToSpawn()
    {
        int dice = UnityEngine.Random.Range(0, 100);

        int sum = 0;
        for (int i = 0, imax = spawnInfo.treasureBoxes.Count; i < imax; ++i)
        {
            TreasureBoxInfo info = spawnInfo.treasureBoxes[i];
            sum += info.ratio;
            if (dice < sum)
            {
                return info;
            }
        }

        return null;
    }

    private void OnDrawGizmos()
    {
        DrawGizmos(Color.yellow);
    }

    private void OnDrawGizmosSelected()
    {
        DrawGizmos(Color.white);
    }

    private void DrawGizmos(Color color)
    {
        Gizmos.color = color;
        // Drawing uses the local matrix, so the cube sits on the spawner and the ray shows its
        // forward direction.
        Gizmos.matrix = transform.localToWorldMatrix;

        // If no collider lies within 0.2 units below the spawner, the colour gets red added to
        // flag that it is floating.
        bool liftoff = !Physics.Raycast(transform.position, Vector3.down, 0.2f);
        if (liftoff)
        {
            Gizmos.color += Color.red;
        }

        Vector3 rayOrigin = Vector3.up * 0.25f;
        Gizmos.DrawCube(rayOrigin, Vector3.one * 0.5f);
        Gizmos.DrawRay(rayOrigin, Vector3.forward * 0.8f);
    }
}
