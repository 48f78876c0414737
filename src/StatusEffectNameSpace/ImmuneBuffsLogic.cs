/*
 * Makes the character immune to the listed buffs while the effect runs: the names are set on start
 * and again on every update, and cleared on finish.
 */
using UnityEngine;
using System.Collections.Generic;

namespace StatusEffectNameSpace
{
    public class ImmuneBuffsLogic : CharacterBaseLogic
    {
        public List<string> buffsName = new List<string>();

        public override void OnStart()
        {
            character.SetImmuneBuffNames(buffsName);
        }

        public override void OnFinish()
        {
            character.ClearImmuneBuffsName(buffsName) ;
        }

        public override bool OnUpdate()
        {
            character.SetImmuneBuffNames(buffsName); ;
            return true;
        }
    }
}
