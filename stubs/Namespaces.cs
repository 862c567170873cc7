// Stand-in for the PSM SDK and for SharpSerializer: namespaces that the game only names in `using` lines.
// A namespace exists in an assembly only through a type, so each holds one internal, unused type.
namespace Sce.PlayStation.HighLevel.Physics2D { internal static class NamespaceMarker { } }
namespace Polenter.Serialization { internal static class NamespaceMarker { } }
namespace Polenter.Serialization.Advanced { internal static class NamespaceMarker { } }
namespace Polenter.Serialization.Advanced.Serializing { internal static class NamespaceMarker { } }
namespace LANRITORLib { internal static class NamespaceMarker { } }
