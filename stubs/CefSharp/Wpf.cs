// Stand-in for CefSharp.Wpf: the browser as a plain class (no WPF control, nothing rendered) and the WPF settings.
using System;
using System.Collections.Generic;

namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }

    public class ChromiumWebBrowser : IWebBrowser
    {
        private int loadCount;

        public ChromiumWebBrowser()
        {
        }

        public ChromiumWebBrowser(string address)
        {
            Address = address;
        }

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
#pragma warning disable CS0067 // never raised: Load always succeeds, nothing is fetched
        public event EventHandler<LoadErrorEventArgs> LoadError;
#pragma warning restore CS0067
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public string Address { get; private set; }

        public bool IsInitialized { get; } = true;

        public bool IsDisposed { get; private set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public IList<string> ExecutedScripts { get; } = new List<string>();

        public void Load(string url)
        {
            Address = url;
            bool canGoBack = loadCount++ > 0;
            // This stub raises its events synchronously inside Load, always reports status 200 and
            // never raises LoadError, whereas CefSharp fetches the page asynchronously.
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(canGoBack, false, true));
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(new Frame(true, url), 200));
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(canGoBack, false, false));
        }

        public bool Focus()
        {
            return !IsDisposed;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
