// Stand-in for the WellFired (uSequencer) namespace: the game only imports it, so the namespace just has to exist.
namespace WellFired
{
    internal static class NamespaceMarker { }
}
