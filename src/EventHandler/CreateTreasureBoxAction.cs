/*
 * Action that creates treasure boxes from spawner objects. When server verification is on, it
 * defers to the battle manager with the handler's name; otherwise it calls Spawn on each spawner
 * locally.
 */
namespace EventHandler
{
    using System;
    using UnityEngine;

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
                // Null array entries are skipped, and the TreasureBoxSpawner on each remaining
                // object is asked to spawn.
                foreach (GameObject spawnerObject in this.treasureBoxSpawners)
                {
                    if (spawnerObject != null)
                    {
                        TreasureBoxSpawner component = spawnerObject.GetComponent<TreasureBoxSpawner>();
                        component.Spawn();
                    }
                }
            }
        }
    }
}
