// Stand-in for the A* Pathfinding Project's AstarPath (global) and AstarData: the active pathfinder holding its serialized graphs; no graph is built.
using UnityEngine;
using Pathfinding;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public AstarData astarData = new AstarData();

    void Awake()
    {
        active = this;
    }

    void OnDestroy()
    {
        if (active == this)
            active = null;
    }
}

namespace Pathfinding
{
    [System.Serializable]
    public class AstarData
    {
        // The last serialized graph data handed in; movers do not path on it.
        public byte[] data;

        public void DeserializeGraphs(byte[] bytes)
        {
            data = bytes;
        }
    }
}
