/*
 * Static getters that fetch the game-center and panel managers from the facade by name; each
 * returns null when no manager is registered under that name.
 */
namespace SimpleFramework
{
    public static class LuaHelper
    {
        public static GameCenterManager GetGameCenterManager()
        {
            return AppFacade.Instance.GetManager<GameCenterManager>("GameCenterManager");
        }

        public static PanelManager GetPanelManager()
        {
            return AppFacade.Instance.GetManager<PanelManager>("PanelManager");
        }
    }
}
