using SimpleFramework;

/// <summary>
/// The "StartUp" command: registers the managers on the GameManager object. GameManager comes
/// last, because its Awake asks the facade for the others at once.
/// </summary>
public class StartUpCommand : ICommand
{
    public void Execute(IMessage message)
    {
        AppFacade facade = AppFacade.Instance;
        facade.AddManager("LuaScriptMgr", new LuaScriptMgr());
        facade.AddManager<ResourceManager>("ResourceManager");
        facade.AddManager<ThreadManager>("ThreadManager");
        facade.AddManager<PanelManager>("PanelManager");
        facade.AddManager<PomeloClientManager>("PomeloClientManager");
        facade.AddManager<GameCenterManager>("GameCenterManager");
        facade.AddManager<UniWebViewManager>("UniWebViewManager");
        facade.AddManager<ResourceUpdater>("ResourceUpdater");
        facade.AddManager<LauncherManager>("LauncherManager");
        facade.AddManager<ZENVOVIO.GameManager>("GameManager");
    }
}
