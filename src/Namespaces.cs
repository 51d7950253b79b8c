// Namespaces that the game's files import and take nothing from (an empty namespace is only seen
// inside its own assembly, so these stand here).
namespace BitBenderGames { }
namespace VelraBex.SOD { }
namespace VelraBex.Core { }
namespace UnityEngine.Assertions { }
namespace UnityEngine.Networking { }
