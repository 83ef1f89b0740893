// Stand-in for Android.OS, Android.Runtime, Android.Util and Android.Views (Mono.Android is not
// served here): the members that the app's activities and resources call.
using System;

namespace Android.OS
{
    public sealed class Bundle {}

    public sealed class PersistableBundle {}

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Runtime
{
    public class RaiseThrowableEventArgs : EventArgs
    {
        internal RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static bool Raise(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    public static class ResourceIdManager
    {
        // The stand-in links no library resources, so no resource id changes at start.
        public static void UpdateIdValues() {}
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine($"{tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Views
{
    public enum WindowFeatures
    {
        NoTitle = 1
    }
}
