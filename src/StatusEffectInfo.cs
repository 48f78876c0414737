/*
 * Parses a dash-separated status effect entry for a skill.
 */
using CSVFile;
using CommonDefinition;


/// <summary>
/// 技能状态组件信息
/// </summary>
public class StatusEffectInfo
{
	public int		   startFrame;     // 状态开启的时间点（根据攻击SEGMENT开始算） 
	public bool		   autoRemove;	   // 是否自动关闭
	public string	   effectName;	   // 组件名
	

	public StatusEffectInfo()
	{   }


	/// <summary>
	/// 解析状态组件数据
	/// </summary>
	public bool Parse(string s)
	{
		string[] elements = s.Split('-');

		// Needs exactly three fields: "12-1-Stun" gives startFrame 12, autoRemove true and
		// effectName Stun; any other count is logged and returns false.
		if (elements.Length == 3)
		{
			startFrame = System.Convert.ToInt32(elements[0]);
			autoRemove = System.Convert.ToInt32(elements[1]) != 0;
			effectName = elements[2];
			return true;
		}
		DebugEx.LogFormatted ("Invlid skill status effect {0}", s);
		return false;

	}

}
