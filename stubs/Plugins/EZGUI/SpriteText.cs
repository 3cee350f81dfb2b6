// Stand-in for the EZ GUI plug-in, not the plug-in itself: a text label. Nothing is drawn;
// a change of text is printed as "[label] <object name> = <text>".
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    [SerializeField]
    private string text = "";

    public string Text
    {
        get { return text; }
        set
        {
            if (value == text)
                return;

            text = value;
            Debug.Log("[label] " + name + " = " + text);
        }
    }
}
