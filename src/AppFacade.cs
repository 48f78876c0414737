/*
 * Lazily creates one shared facade and registers the StartUp command during framework setup.
 * StartUp sends that command once and then unregisters it, so it cannot run a second time.
 */
using UnityEngine;

public class AppFacade : Facade
{
    public static AppFacade Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new AppFacade();
            }
            return _instance;
        }
    }
    protected override void InitFramework()
    {
        base.InitFramework();
        RegisterCommand("StartUp", typeof(StartUpCommand));
    }

    public void StartUp()
    {
        SendMessageCommand("StartUp", null);
        RemoveMultiCommand(new string[] { "StartUp" });
    }

    private static AppFacade _instance;
}
