// Stand-in for the host's API, written from this project's calls.
namespace Autodesk.Internal.InfoCenter
{
    // The project only names this namespace (in a using alias); a type makes it exist.
    internal static class InfoCenterNamespace
    {
    }
}
