// The game's own namespaces that its files import but that hold no type here.
namespace FSMDefinition { }
namespace BehaviorSignal { }
namespace CoCoAction { }
namespace ActionLogic { }
namespace CommonDefinition { }
namespace Welrovo.GameData { }
namespace Welrovo.Game { }
namespace Common { }
namespace Skill { }
namespace Newbie { }
namespace RalmevoFramework.MessageCenter.Message { }
namespace GameDefines { }
namespace GameManagerNameSpace { }
namespace UI { }
namespace Shared { }
namespace Distant { }
namespace ResourceManagement { }
