// Stand-in for the EZ GUI plug-in, not the plug-in itself: an action button; a press calls
// its method like any UIButton.
public class UIActionBtn : UIButton
{
}
