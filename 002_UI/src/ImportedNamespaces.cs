// Namespaces that some files import but use nothing from. They are declared empty here so those
// using directives compile; an empty namespace declaration is enough for that.

namespace Data.AI { }

namespace Pooling.Object { }

namespace Scripts.UI { }

namespace UI.EnhancedScrollerUI { }
namespace UI.Generic { }
namespace UI.Interface { }
namespace UI.Store { }

namespace UI.MainMenu.CharacterSelection { }
namespace UI.MainMenu.LevelSelection { }
namespace UI.MainMenu.MatchInstancing { }
namespace UI.MainMenu.MatchMaking { }
namespace UI.MainMenu.PartyRoom.Clients { }
namespace UI.MainMenu.PartyRoom.Profiles { }
namespace UI.MainMenu.Refreshables { }
namespace UI.MainMenu.Roaming { }
namespace UI.MainMenu.Rooms { }
namespace UI.MainMenu.Scoreboard { }
