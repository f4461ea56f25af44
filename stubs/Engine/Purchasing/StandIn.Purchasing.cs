// Stand-in for Unity IAP: the host's (tests') switch on the stand-in store, part of the stand-in-only entry StandIn.
// Nothing in the game sets it; a test sets it to make the store accept one purchase (it clears itself when used).
namespace UnityEngine
{
    public static partial class StandIn
    {
        public static bool acceptNextPurchase;
    }
}
