/*
 * Condition that is true once every resolved monster spawner reports all of its monsters dead. The
 * spawners are resolved once, in Awake.
 */
namespace EventHandler
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class MonsterAllDeadCondition : BaseCondition
    {
        public GameObject[] monsterSpawners;
        private List<MonsterSpawner> spawners = new List<MonsterSpawner>();

        protected override void Awake()
        {
            base.Awake();
            // Null objects and objects without a MonsterSpawner are dropped here, so they can
            // neither block the check nor satisfy it.
            foreach (GameObject spawnerObject in this.monsterSpawners)
            {
                if (spawnerObject != null)
                {
                    MonsterSpawner component = spawnerObject.GetComponent<MonsterSpawner>();
                    if (component != null)
                    {
                        this.spawners.Add(component);
                    }
                }
            }
        }

        protected override bool Evaluate()
        {
            // With no usable spawners the condition can never pass, instead of passing because
            // there is nothing to check.
            if (this.spawners.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < this.spawners.Count; i++)
            {
                if (!this.spawners[i].IsAllDead())
                {
                    return false;
                }
            }
            return true;
        }

        protected override void Init()
        {
        }
    }
}
