// Stand-in for CefSharp: process-wide Cef start-up and shutdown, settings and error codes (no Chromium is started).
namespace CefSharp
{
    public interface IBrowserProcessHandler
    {
    }

    public abstract class CefSettingsBase
    {
        public string CachePath { get; set; }
    }

    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettingsBase settings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            // This stub ignores its arguments and always returns true, whereas CefSharp starts
            // Chromium here and returns false on failure.
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public enum CefErrorCode
    {
        None = 0,
        ConnectionRefused = -102,
        NameNotResolved = -105,
        InternetDisconnected = -106,
        ConnectionTimedOut = -118
    }
}
