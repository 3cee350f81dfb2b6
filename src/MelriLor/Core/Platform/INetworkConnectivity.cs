namespace MelriLor.Core.Platform
{
	/// <summary>
	/// Interface for native network connectivity platform.
	/// </summary>
	public interface INetworkConnectivity
	{
		/**
		* Start monitoring the platform for network status changes.
		*
		* @param messageReceiverName
		* 				Unity object that will be notified when the network states changes
		*/
		void Start(string messageReceiverName);

		/**
		* Stop monitoring network status.
		*/
		void Stop();

		/**
		* Return the state of the network as determined by the platform.
		*
		* @return
		* 				the network status
		*/
		NetworkState.Status GetNetworkState();
	}
}
