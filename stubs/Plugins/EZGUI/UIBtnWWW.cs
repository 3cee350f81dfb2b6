// Stand-in for the EZ GUI plug-in, not the plug-in itself: a button that opens a web
// address, then calls its method.
using UnityEngine;

public class UIBtnWWW : UIButton
{
    public string URL = "";

    public override void Press()
    {
        if (!CanBePressed())
            return;

        if (!string.IsNullOrEmpty(URL))
        {
            Application.OpenURL(URL);
        }
        InvokeMethod();
    }
}
