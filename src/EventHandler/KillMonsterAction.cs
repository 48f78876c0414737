/*
 * Action that kills every monster currently alive in each listed spawner. Null objects and objects
 * without a MonsterSpawner are skipped.
 */
namespace EventHandler
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class KillMonsterAction : BaseAction
    {
        public GameObject[] monsterSpawners;

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            foreach (GameObject spawnerObject in this.monsterSpawners)
            {
                if (spawnerObject)
                {
                    MonsterSpawner component = spawnerObject.GetComponent<MonsterSpawner>();
                    if (component)
                    {
                        KillMonstersInSpawner(component);
                    }
                }
            }
        }

        private void KillMonstersInSpawner(MonsterSpawner spawner)
        {
            // Spawners with no alive monsters are skipped without making a copy.
            if (spawner.aliveMonsters.Count > 0)
            {
                // The live list is copied first, so the loop stays stable if killing a monster
                // changes spawner.aliveMonsters while iterating.
                List<IMonster> monsters = new List<IMonster>(spawner.aliveMonsters);
                for (int i = 0; i < monsters.Count; i++)
                {
                    // Each monster's character is cast to FightableCharacter and killed directly.
                    FightableCharacter character = monsters[i].GetCharacter() as FightableCharacter;
                    character.Kill();
                }
            }
        }
    }
}
