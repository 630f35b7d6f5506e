// Replacement of four imported-but-unused namespaces (NiceVibrations, Simple IAP System loader, RSG promises, Telnedex safety UI).
// A using directive needs its namespace to exist, so each declares one internal marker type and nothing else.
namespace MoreMountains.NiceVibrations { internal static class NamespaceMarker { } }

namespace SIS.Loader { internal static class NamespaceMarker { } }

namespace RSG { internal static class NamespaceMarker { } }

namespace Telnedex.UI.Safety { internal static class NamespaceMarker { } }
