/*
 * Plain holder for one skill button's UI references, cooldown values, skill ID and auto-learn
 * level.
 */
using UnityEngine;

public class SkillInfo
{
    public int position = 0;
    public GameObject btnSkill;
    public UISprite btnSkillSprite;
    public UISprite spriteSkillCD;
    public Transform skillCDTimeTR;
    public UILabel skillCDTimeTxt;
    public float skillCDTime = 0;
    public int skillID = 0;
    public string btnSkillSpriteNormal;
    public int autoLearnLevel = 0;
}
