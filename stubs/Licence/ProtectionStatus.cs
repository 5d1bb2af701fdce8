// Stand-in for the licence check: no licence can be had here, so the program always runs in demo
// mode.
namespace Mars.quariVia.Core.Protection
{
    public static class ProtectionStatus
    {
        public static bool DemoMode
        {
            get { return true; }
        }
    }
}
