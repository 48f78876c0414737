/*
 * Condition that becomes true when a monster from its own spawner dies and that spawner's death
 * count equals deadMonsterCount at that moment.
 */
namespace EventHandler
{
    using System;
    using UnityEngine;

    public class MonsterDeadCondition : BaseCondition
    {
        public GameObject monsterSpawner;
        private MonsterSpawner spawner;
        private bool result;
        public int deadMonsterCount = 1;

        protected override void Awake()
        {
            base.Awake();
            if (this.monsterSpawner != null)
            {
                this.spawner = this.monsterSpawner.GetComponent<MonsterSpawner>();
            }
            Messenger.AddListener<MonsterSpawner, FightableCharacter, string>("OnMonsterDead", new Callback<MonsterSpawner, FightableCharacter, string>(this.OnMonsterDeadListener));
        }

        public override void AfterActionExcuted()
        {
            // Clearing the result after the actions run keeps the condition false until another
            // matching death occurs.
            this.result = false;
        }

        private void OnMonsterDeadListener(MonsterSpawner monSpawner, FightableCharacter attacker, string monsterName)
        {
            // The count must match exactly: with deadMonsterCount 3, only the death that brings
            // deathCount to 3 sets the result. A null spawner never matches.
            if (((this.spawner != null) && (this.spawner == monSpawner)) && (this.spawner.deathCount == this.deadMonsterCount))
            {
                this.result = true;
            }
        }

        protected override bool Evaluate()
        {
            return this.result;
        }

        protected override void Init()
        {
        }
    }
}
