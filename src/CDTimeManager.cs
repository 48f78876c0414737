/*
 * Tracks skill cooldowns as a list of entries that Update counts down by the frame delta, dropping
 * each entry once it falls below zero. A skill is on cooldown while any entry with its ID remains.
 * The owner must call Update every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class CDTimeManager
{

    public class SkillCDTime
    {
        public int skillID;
        public float cdTime;
    }

    List<SkillCDTime> skillCDTimeList = new List<SkillCDTime>();

    void Start()
    {

    }

    public void Update()
    {
        // The loop runs backwards so that RemoveAt does not skip the next entry. For example, 0.5
        // with 0.2-second frames goes to 0.3, then 0.1, then -0.1, and is removed on the third
        // frame.
        for (int i = skillCDTimeList.Count - 1; i >= 0; i--)
        {
            SkillCDTime skillCDTime = skillCDTimeList[i];
            if (skillCDTime.cdTime >= 0)
            {
                skillCDTime.cdTime -= Time.deltaTime;
                if (skillCDTime.cdTime < 0)
                {
                    skillCDTimeList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Always appends a new entry. For a repeated ID, GetSkillLeftCDTime reports the earliest-added
    /// entry that is still present.
    /// </summary>
    public void SetSkillCDTime(int skillID, float skillCD)
    {
        SkillCDTime skillCDTime = new SkillCDTime();
        skillCDTime.skillID = skillID;
        skillCDTime.cdTime = skillCD;

        skillCDTimeList.Add(skillCDTime);
    }

    public bool IsSkillCDTimeOver(int skillID)
    {
        for (int i = 0; i < skillCDTimeList.Count; ++i)
        {
            SkillCDTime skillCDTime = skillCDTimeList[i];
            if (skillCDTime.skillID == skillID)
            {
                return false;
            }
        }
        return true;
    }

    public float GetSkillLeftCDTime(int skillID)
    {
        for (int i = 0; i < skillCDTimeList.Count; ++i)
        {
            SkillCDTime skillCDTime = skillCDTimeList[i];
            if (skillCDTime.skillID == skillID)
            {
                return skillCDTime.cdTime;
            }
        }
        return 0.0f;
    }
}
