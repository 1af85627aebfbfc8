// Stand-in for Microsoft.AppCenter.Crashes, which no registry here serves: the crash-reporting
// service is not rebuilt, the error is written to standard error.
using System;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.Error.WriteLine("TrackError: " + exception);
        }
    }
}
