/*
 * Adds a named buff to the character repeatedly on a timer. OnStart loads the buff's data and sets
 * timeBy to the wait time. Each time timeBy runs out, the buff is added and one of the interval
 * repetitions is used. With contains set, the logic first waits out the buff's own duration
 * (timeHold) before restarting timeBy; otherwise timeBy restarts at once while repetitions remain.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class BuffTimerLogic : CharacterBaseLogic
    {
        public float time;
        public float timeBy;
        public float timeHold;
        public string effectName;
        public int effectLevel = 1;
        public int interval;
        int intervalCopy;
        public bool contains;

        StatusEffectData effectData;

        public override void OnStart()
        {
            if (effectName != string.Empty)
            {
                effectData = StatusEffectDataManager.GetStatusEffectData(effectName, effectLevel);
                if (effectData == null)
                {
                    // Missing data leaves effectData null, and OnUpdate then does nothing for the
                    // life of the effect.
                    return;
                }
                timeHold = effectData.time;
            }
            timeBy = time;
            intervalCopy = interval;
        }
        public override void OnFinish()
        {
            timeBy = 0;
            timeHold = 0;
            effectData = null;
        }
        public override bool OnUpdate()
        {
            if (effectData == null)
            {
                return true;
            }
            if (timeBy > 0)
            {
                timeBy -= Time.deltaTime;
                if (timeBy <= 0)
                {
                    character.AddBuff(effectName, effectLevel, BuffType.None);
                    // Each firing uses one repetition; with interval 3 the buff is added three
                    // times, and with 0 or 1 it is added once.
                    intervalCopy--;
                    if (contains)
                    {
                        timeHold = effectData.time;
                    }
                    else
                    {
                        timeHold = 0;
                        if (intervalCopy > 0)
                        {
                            timeBy = time;
                        }
                    }
                }
            }
            else if (timeHold > 0)
            {
                // Only counts down while timeBy is spent, so the next wait starts after the buff's
                // duration has run out.
                timeHold -= Time.deltaTime;
                if (timeHold <= 0 && intervalCopy > 0)
                {
                    timeBy = time;
                }
            }
            return true;
        }
    }
}
