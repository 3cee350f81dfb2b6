// Stand-in for the EZ GUI plug-in, not the plug-in itself: a two-state toggle button
// (state 0 and state 1); a press toggles it, then calls its method.
public class UIStateToggleBtn : AutoSpriteControlBase
{
    private int m_state = 0;

    public int StateNum
    {
        get { return m_state; }
    }

    public void ToggleState()
    {
        SetToggleState((m_state + 1) % 2);
    }

    public void SetToggleState(int s)
    {
        m_state = s;
    }

    public override void Press()
    {
        if (!CanBePressed())
            return;

        ToggleState();
        InvokeMethod();
    }
}
