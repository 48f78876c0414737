namespace EventHandler
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Spawns treasure boxes, routing through the battle manager when server verification is on.
    /// </summary>
    public class CreateTreasureBoxAction : BaseAction
    {
        public GameObject[] treasureBoxSpawners;

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            if (Singleton<BattleManager>.Instance.treasureBoxNeedServerVerify)
            {
                Singleton<BattleManager>.Instance.ExecuteCreateTreasureBoxAction(eventHandlerHandler.name, this.treasureBoxSpawners);
            }
            else
            {
                foreach (GameObject obj2 in this.treasureBoxSpawners)
                {
                    if (obj2 != null)
                    {
                        TreasureBoxSpawner component = obj2.GetComponent<TreasureBoxSpawner>();
                        // A non-null object is assumed to carry a TreasureBoxSpawner; one without
                        // it fails here.
                        component.Spawn();
                    }
                }
            }
        }
    }
}
