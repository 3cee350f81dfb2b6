// Stand-in for the ironSource SDK's Unity plug-in (not the real SDK): settings made before init.
public class IronSourceConfig
{
    private static IronSourceConfig s_instance;

    public static IronSourceConfig Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new IronSourceConfig();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Whether offerwall credits are reported to the app (the credited event) rather than only to
    /// the app's server.
    /// </summary>
    internal bool ClientSideCallbacks { get; private set; }

    public void setClientSideCallbacks(bool status)
    {
        ClientSideCallbacks = status;
    }
}
