using CSVFile;
using CommonDefinition;


/// <summary>
/// 状态附加组件（当正在释放技能时，获得到对应的状态组件，额外附加组件【状态组件，组件同时使用或时间延长】）
/// </summary>
public class StatusEffectBonusEffect
{
	//The bonus effect would be triggered when the priative effect "statusEffectName" is applied
	public string       statusEffectName;
	public EncryptedFloat bonusEfficiency;
	public EncryptedInt  bonusEffectID;
	public bool         autoRemove;

	
	
	public StatusEffectBonusEffect()
	{   }


	/// <summary>
	/// 解析数据
	/// </summary>
	/// <param name='str'>
	/// 数据字段
	/// </param>
	public bool Parse(string str)
	{
		string[] words = str.Split('-');

		if (words.Length < 3)
		{ return false;	}

		statusEffectName = words[0];
		if ( string.IsNullOrEmpty (statusEffectName) )
		{	return false; }

		bonusEfficiency  = System.Convert.ToSingle(words[1], System.Globalization.CultureInfo.InvariantCulture);
		bonusEffectID    = System.Convert.ToInt32(words[2]);

		
		autoRemove = words.Length > 3 && System.Convert.ToInt32(words[3]) == 1; 
		
		return true;
	}



}
