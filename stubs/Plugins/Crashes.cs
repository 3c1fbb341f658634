// Stand-in for AppCenter Crashes: a tracked error is printed instead of sent.
using System;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.WriteLine("[crash] " + exception.GetType().Name + ": " + exception.Message);
        }
    }
}
