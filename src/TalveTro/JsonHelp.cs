using System;
using UnityEngine;

namespace TalveTro{
	/// <summary>
	/// Json help.
	/// </summary>
	public class JsonHelp
	{
		public JsonHelp ()
		{

		}

		/// <summary>
		/// Gets the String Value.
		/// </summary>
		/// <returns>The String Value.</returns>
		/// <param name="keyName">KeyName.</param>
		public static string getStringValue(LitJson.JsonData data, string keyName)
		{
			// Null data or key returns an empty string without throwing. A missing key or a
			// non-string value also returns empty, after logging.
			if (data == null || keyName == null)
			{
				return string.Empty;
			}
			
			string value = string.Empty;
			
			try
			{
				value = (string)data[keyName];
			}catch(Exception e) {
				Debug.Log("keyName = " + keyName + ", Exception = " + e.ToString());
			}
			finally{
			}
			return value;
		}
		/// <summary>
		/// Gets the bool value.
		/// </summary>
		/// <returns>The bool value.</returns>
		/// <param name="data">Data.</param>
		/// <param name="keyName">Key name.</param>
		public static bool getBoolValue(LitJson.JsonData data, string keyName)
		{
			if (data == null || keyName == null)
			{
				return false;
			}
			bool value = false;

			int intValue = 0;

			try
			{
				value = (bool)data[keyName];
				
			}
			catch (Exception e)
			{
				Debug.Log("keyName = " + keyName + ", Exception = " + e.ToString());
				// A value that is not a bool is read again as an int: 0 gives false, anything else
				// gives true. This cast is not inside a try, so a value that is neither bool nor
				// int throws to the caller.
				intValue = (int)data[keyName];
				if (intValue == 0)
				{
					value= false;
				}
				else
				{
					value = true;
				}

			}
			finally
			{
			}
			return value;
		}
		
		
		/// <summary>
		/// Gets the Int Value.
		/// </summary>
		/// <returns>The Int Value.</returns>
		/// <param name="keyName">KeyName.</param>		
		public static int getIntValue(LitJson.JsonData data, string keyName)
		{
			// There is no null check here. Any failure, including null data, quietly returns 0.
			int value = 0;
			
			try
			{
				value = (int)data[keyName];
			}   
			catch(Exception) {
			}   
			finally{
			}
			return value;
		}
	}
}
