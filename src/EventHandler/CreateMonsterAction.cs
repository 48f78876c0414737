/*
 * Action that spawns monsters from a list of spawner objects. When the battle manager requires
 * server verification, it hands the request and the handler's name to the manager; otherwise it
 * spawns locally.
 */
namespace EventHandler
{
    using System;
    using UnityEngine;

    public class CreateMonsterAction : BaseAction
    {
        public GameObject[] monsterSpawners;

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            if (Singleton<BattleManager>.Instance.monsterNeedServerVerify)
            {
                Singleton<BattleManager>.Instance.ExecuteCreateMonsterAction(eventHandlerHandler.name, this.monsterSpawners);
            }
            else
            {
                // Local path: each non-null spawner object is activated before its MonsterSpawner
                // is asked to spawn. Objects without that component are only activated.
                foreach (GameObject spawnerObject in this.monsterSpawners)
                {
                    if (spawnerObject != null)
                    {
                        spawnerObject.SetActive(true);
                        MonsterSpawner component = spawnerObject.GetComponent<MonsterSpawner>();
                        if (component != null)
                        {
                            component.Spawn();
                        }
                    }
                }
            }
        }
    }
}
