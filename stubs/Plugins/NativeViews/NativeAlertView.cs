// Stand-in for the native alert view plug-in (a stand-in, not the real native code): nothing is
// drawn; it prints the alert ("[alert] Title: message [OK]"). No one can press its buttons here, so
// the stand-in treats each alert as answered at once: it reports nothing back and is never left
// visible.
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core.Platform;

internal class NativeAlertView : IAlertViewPlatform
{
    public void Initialise(string messageReceiver)
    {
        // Button presses would be reported to this object; the stand-in has none to report.
    }

    public void Show(string title, string message, string button0, string button1,
        string button2, bool displayAlways, bool cancelable)
    {
        List<string> buttons = new List<string>();
        foreach (string button in new[] { button0, button1, button2 })
        {
            if (!string.IsNullOrEmpty(button))
            {
                buttons.Add("[" + button + "]");
            }
        }
        Debug.Log("[alert] " + title + ": " + message + " " + string.Join(" ", buttons));
    }

    public bool IsVisible()
    {
        return false;
    }

    public void Hide()
    {
    }
}
