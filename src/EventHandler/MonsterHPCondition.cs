/*
 * Condition that is true once the spawner has finished spawning and every monster still alive is
 * below hpLessThan, measured as a fraction of its maximum HP.
 */
namespace EventHandler
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class MonsterHPCondition : BaseCondition
    {
        public GameObject monsterSpawner;
        public float hpLessThan;
        private MonsterSpawner spawner;

        protected override void Awake()
        {
            base.Awake();
            if (this.monsterSpawner != null)
            {
                this.spawner = this.monsterSpawner.GetComponent<MonsterSpawner>();
            }
        }

        protected override bool Evaluate()
        {
            if (!this.spawner)
            {
                return false;
            }
            if (!this.spawner.IsSpawnCompleted())
            {
                return false;
            }
            // If no monsters are alive, the loop is skipped and the condition passes.
            List<IMonster> aliveMonsters = this.spawner.aliveMonsters;
            for (int i = 0; i < aliveMonsters.Count; i++)
            {
                FightableCharacter character = aliveMonsters[i].GetCharacter() as FightableCharacter;
                // The comparison is strict: with hpLessThan 0.3, a monster at 25 of 100 passes,
                // but one at 30 of 100 makes the method return false.
                float hpRatio = ((float) character.curHP) / ((float) character.maxHP);
                if (hpRatio >= this.hpLessThan)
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
