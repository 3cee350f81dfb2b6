// Stand-in for the EZ GUI plug-in, not the plug-in itself: the base of its controls, with
// only the members the game calls. The host's "tap" calls Press(), which is what a touch on the
// control does in the real plug-in.
using UnityEngine;

public class AutoSpriteControlBase : MonoBehaviour
{
    // A disabled control ignores presses.
    public bool controlIsEnabled = true;

    // The method called by name on this script when the control is pressed.
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";

    public virtual void Press()
    {
        if (!CanBePressed())
            return;

        InvokeMethod();
    }

    protected bool CanBePressed()
    {
        return controlIsEnabled && gameObject.activeInHierarchy;
    }

    // Like the plug-in, the method runs through MonoBehaviour.Invoke, so it runs on the next
    // frame, after the rest of the press (a panel change, say).
    protected void InvokeMethod()
    {
        if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
        {
            scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
        }
    }
}
