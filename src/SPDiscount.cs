/*
 * Parses one tilde-separated buff name and SP cost pair.
 */
using CSVFile;
using CommonDefinition;

/// <summary>
/// 技能附加效果
/// </summary>
public class SPDiscount 
{
	public string       buffName;
	public float        spCost;



	public SPDiscount()
	{   }


	/// <summary>
	/// 解析数据
	/// </summary>
	/// <param name='str'>
	/// 数据字段
	/// </param>
	public bool Parse(string str)
	{
		// "Haste~10.5" gives buffName Haste and spCost 10.5; fewer than two fields or an empty
		// name returns false, and extra fields are ignored.
		string[] words = str.Split('~');
		
		if ( words.Length < 2 )
		{	return false;	}
		buffName = words[0];
		if ( string.IsNullOrEmpty (buffName) )
		{	return false; }
		buffName = System.Convert.ToString(words[0]);
		spCost   = System.Convert.ToSingle(words[1], System.Globalization.CultureInfo.InvariantCulture);

		return true;
	}

	
}
