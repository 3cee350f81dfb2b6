// Stand-in for the EZ GUI plug-in, not the plug-in itself: a button that brings in a panel
// through the UIPanelManager.
public class UIBtnChangePanel : UIButton
{
    // Name of the panel brought in; none means no panel change.
    public string panel;

    public override void Press()
    {
        if (!CanBePressed())
            return;

        InvokeMethod();
        DoPanelChange();
    }

    public void DoPanelChange()
    {
        if (string.IsNullOrEmpty(panel) || UIPanelManager.instance == null)
            return;

        UIPanelManager.instance.BringIn(panel);
    }
}
