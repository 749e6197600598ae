// Replacement for the namespaces that files name in a `using` but use nothing from (Photon, Anti-Cheat Toolkit, DigitalRuby Tween, MarchingBytes, GameAnalytics, Vectrosity, UI Extensions, DecalSystem, NGUI low-memory): empty, so the `using` resolves.
namespace ExitGames.Client.Photon { }
namespace CodeStage.AntiCheat.ObscuredTypes { }
namespace DigitalRuby.Tween { }
namespace MarchingBytes { }
namespace GameAnalyticsSDK { }
namespace Vectrosity { }
namespace UnityEngine.UI.Extensions { }
namespace DecalSystem { }
namespace NGUI.LowMemory { }
