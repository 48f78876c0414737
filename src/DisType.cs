/// <summary>
/// Two kinds, Exception and Disconnect, with Exception as zero.
/// </summary>
public enum DisType
{
	Exception,
	Disconnect
}
