namespace MelriLor.Core
{
    /// <summary>
    /// The MelriLor log: composite-format messages printed through UnityEngine.Debug.
    /// </summary>
    public static class Log
    {
        public static void Debug(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Format(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(format, args));
        }

        /// <summary>
        /// A message with no arguments is printed as it is, so braces in it need no escaping.
        /// </summary>
        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }
            return string.Format(format, args);
        }
    }
}
