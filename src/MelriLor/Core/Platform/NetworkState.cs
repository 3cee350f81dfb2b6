namespace MelriLor.Core.Platform
{
    /// <summary>
    /// Network states a platform reports through INetworkConnectivity.
    /// </summary>
    public static class NetworkState
    {
        public enum Status
        {
            NotReachable,
            ReachableViaCarrierDataNetwork,
            ReachableViaLocalAreaNetwork
        }
    }
}
