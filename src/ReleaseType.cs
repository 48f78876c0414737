/// <summary>
/// Release modes: None is the zero default, followed by All, KeepDepends and Preload.
/// </summary>
public enum ReleaseType
{
	None,
	All,
	KeepDepends,
	Preload
}
