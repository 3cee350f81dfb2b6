// Stand-in for the ResultLogger utility of the project's plug-ins, not the utility itself: prints a
// result object to the log.
using UnityEngine;

public static class ResultLogger
{
    public static void logObject(object result)
    {
        Debug.Log(result);
    }
}
