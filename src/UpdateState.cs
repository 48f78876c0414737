/// <summary>
/// Update flow stages and results, with Check as the zero default.
/// </summary>
public enum UpdateState
{
	Check,
	Prepare,
	Downloading,
	Completed,
	NoUpdate,
	CheckVersionFailed,
	CheckSumFailed,
	ExtractResource,
	CheckVersionOK,
	Timeout
}
