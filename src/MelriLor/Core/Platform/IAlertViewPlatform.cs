namespace MelriLor.Core.Platform
{
	/// <summary>
	/// Interface for native alert view platform.
	/// </summary>
    public interface IAlertViewPlatform
    {
		/**
		* Initialise the native alert view platform.
		* 
		* @param messageReceiver
		* 				game object to recieve messages (eg. button press)
		*/
        void Initialise (string messageReceiver);

		/**
		* Show the native alert view.
		* 
		* @param title
		* 				the title to display
		* @param message
		* 				the message to display
		* @param button0
		* 				first button to display
		* @param button1
		* 				second button to display
		* @param button2
		* 				third button to display
		* @param displayAlways
		* 				always display, even if another alert view is active
		* @param cancelable
		* 				the alert view can be dismissed by clicking outside
		*/
            void Show (string title, string message, string button0, string button1,
                string button2, bool displayAlways, bool cancelable);

		/**
		* Determine if the native alert view is visible.
		* 
		* @return
		* 				true if alert view is visible
		*/
        bool IsVisible ();

		/**
		* Hide the native alert view.
		*/
        void Hide ();
    }
}
