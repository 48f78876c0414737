/*
 * Reads one skill's identifiers, type codes, and voice and dialogue lists from a Lua table.
 */
using System.Collections.Generic;
using CSVFile;
using CommonDefinition;

/// <summary>
/// 技能内容数据
/// </summary>
public class SkillBasicData
{
	public int		   			skillID;		// 技能ID
	public int		   			weaponType;				// 武器类型


	public string	   		stateName;		// 技能状态名
	
	public EncryptedInt		skillMask;		// 技能标签	
	public AttackType  		attackType;		// 技能攻击方式
	public AttackSkillType  attackSkillType;	// 技能分类
	public EncryptedInt		skillAIPriority;	// 技能AI的优先级 1-9

	public List<string>		dialogueTexts = new List<string>(); // 技能发动同时，主角说菜单的文本
	public List<string>		manSounds	  = new List<string>(); // 技能发动时，能听到的官方男声
	public List<string>		womanSounds	  = new List<string>(); // 技能发动时候，能听到的官方女声
	

	public SkillBasicData()
	{   }
	
	
	/// <summary>
	/// 从lua表中获取基础技能
	/// </summary>
	public void From(LuaInterface.LuaTable lt)
	{

		skillID				= CommonExtern.GetInt(lt,    "skillID");	
		weaponType			= CommonExtern.GetInt(lt,    "weaponType");	
		stateName			= CommonExtern.GetString(lt, "stateName");	  
		// skillMask and skillAIPriority are EncryptedInt, assigned straight from the int through
		// an implicit conversion.
		skillMask			= CommonExtern.GetInt(lt,    "skillMask");	
		skillAIPriority		= CommonExtern.GetInt(lt,    "skillAIPriority");
		// The two type codes go through their converters rather than a plain enum cast.
		attackType			= AttackTypeConverter.From( CommonExtern.GetInt(lt, "attackType") );
		attackSkillType		= SkillTypeConverter.From( CommonExtern.GetInt(lt, "attackSkillType") );

		// Each list splits on ';' and skips empty pieces, so "a;;b;" yields a and b; items are
		// appended, so a second From call adds to what is already there.
		string tempString  = CommonExtern.GetString (lt, "dialogueTexts");
		if (!string.IsNullOrEmpty(tempString) )
		{
			string[] temp = tempString.Split(';');
			foreach(var t in temp) 
			{
				if(!string.IsNullOrEmpty(t))
				{ dialogueTexts.Add(t); }
			}
		}

		// The male and female voice lists follow the same rules, so a missing or empty key leaves
		// the list as it was.
		tempString  = CommonExtern.GetString (lt, "manSounds");
		if (!string.IsNullOrEmpty(tempString) )
		{
			string[] temp = tempString.Split(';');
			foreach(var t in temp) 
			{
				if(!string.IsNullOrEmpty(t))
					manSounds.Add(t);
			}
		}
		
		tempString  = CommonExtern.GetString (lt, "womanSounds");
		if (!string.IsNullOrEmpty(tempString) )
		{
			string[] temp = tempString.Split(';');
			foreach(var t in temp) 
			{
				if(!string.IsNullOrEmpty(t))
				{ womanSounds.Add(t); }
			}
		}
	}

	
}
