using UnityEngine;
using MelriLor.Core.Platform;

namespace MelriLor.Core
{
    /// <summary>
    /// A native alert with one button. Button presses are reported by the native side to the
    /// receiver object given here.
    /// </summary>
    public class AlertView
    {
        private IAlertViewPlatform m_platform;

        public AlertView(GameObject receiver)
        {
            m_platform = new NativeAlertView();
            m_platform.Initialise(receiver.name);
        }

        /// <summary>
        /// Shows the alert unless another one is on screen. A cancelable alert can also be
        /// dismissed by tapping outside it.
        /// </summary>
        public void Show(string title, string message, string button, bool cancelable)
        {
            m_platform.Show(title, message, button, null, null, false, cancelable);
        }
    }
}
