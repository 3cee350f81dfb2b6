namespace MelriLor.Core.Settings
{
    /// <summary>
    /// Keys of the local debug configuration read and written through IDebugConfigReader and
    /// IDebugConfigWriter. The game defines no debug screens, groups or values, so the enums are
    /// empty.
    /// </summary>
    public static class DebugConfig
    {
        public enum Screen
        {
        }

        public enum Group
        {
        }

        public enum Value
        {
        }
    }
}
