/// <summary>
/// Config file formats Csv, Json and Txt, with Csv as the default.
/// </summary>
public enum ConfigFileType
{
	Csv,
	Json,
	Txt
}
