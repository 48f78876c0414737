/// <summary>
/// Fallback backend that talks to no SDK. Init reports success with a null channel id, Uninit does
/// nothing, and login, platform login, quit and pay each report failure at once with empty or null
/// data.
/// </summary>
public class DefaultWrapper : ThirdPartyBase
{
    public DefaultWrapper()
	{
		
	}

	public override void Init(ThirdPartyInitCallback callback)
	{
		callback (true, null);
	}

	public override void Uninit()
	{
		
	}

	public override void Login(ThirdPartyLoginCallback callback)
	{
		callback (false, string.Empty, string.Empty, 0);
	}

    public override void LoginWithPlatform(string platform, ThirdPartyLoginCallback callback)
    {
        callback(false, string.Empty, string.Empty, 0);
    }
		
	public override void Quit(ThirdPartyQuitCallback callback)
	{
		callback (false, false);
	}

	public override void Pay(PayParams payParams, ThirdPartyPayCallback callback)
	{
        callback(false, null);
	}

    
}
