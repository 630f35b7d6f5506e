// Replacement of four outside namespaces the game imports but uses nothing from (NiceVibrations, Simple IAP
// System's loader, RSG promises, Telnedex safety UI): a using directive needs its namespace to exist, so each
// declares one internal marker type.
namespace MoreMountains.NiceVibrations { internal static class NamespaceMarker { } }

namespace SIS.Loader { internal static class NamespaceMarker { } }

namespace RSG { internal static class NamespaceMarker { } }

namespace Telnedex.UI.Safety { internal static class NamespaceMarker { } }
