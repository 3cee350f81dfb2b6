// Stand-in for the EZ GUI plug-in, not the plug-in itself: a button; a press calls its
// method (see AutoSpriteControlBase).
public class UIButton : AutoSpriteControlBase
{
}
