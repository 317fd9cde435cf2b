// Stand-in for CefSharp: the browser interface, its events and the script extensions (scripts are recorded, not run).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IFrame
    {
        bool IsMain { get; }

        string Url { get; }
    }

    internal sealed class Frame : IFrame
    {
        public Frame(bool isMain, string url)
        {
            IsMain = isMain;
            Url = url;
        }

        public bool IsMain { get; }

        public string Url { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool canGoBack, bool canGoForward, bool isLoading)
        {
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
            IsLoading = isLoading;
        }

        public bool CanGoBack { get; }

        public bool CanGoForward { get; }

        public bool IsLoading { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(CefErrorCode errorCode, string errorText, string failedUrl)
        {
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public CefErrorCode ErrorCode { get; }

        public string ErrorText { get; }

        public string FailedUrl { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IFrame frame, int httpStatusCode)
        {
            Frame = frame;
            Url = frame.Url;
            HttpStatusCode = httpStatusCode;
        }

        public IFrame Frame { get; }

        public string Url { get; }

        public int HttpStatusCode { get; }
    }

    public interface IWebBrowser : IDisposable
    {
        event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        event EventHandler<LoadErrorEventArgs> LoadError;
        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        string Address { get; }

        IJavascriptObjectRepository JavascriptObjectRepository { get; }

        bool IsDisposed { get; }

        // Stand-in only: every script passed to ExecuteScriptAsync, in order.
        IList<string> ExecutedScripts { get; }

        void Load(string url);
    }

    public static class WebBrowserExtensions
    {
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            // This stub only appends the script to ExecutedScripts and never runs it, so no page
            // sees any effect, whereas CefSharp runs the script in the browser's main frame.
            browser.ExecutedScripts.Add(script);
        }

        public static void ExecuteScriptAsync(this IWebBrowser browser, string methodName, params object[] args)
        {
            browser.ExecuteScriptAsync(methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(EncodeArgument)) + ")");
        }

        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string script, TimeSpan? timeout = null, bool useImmediatelyInvokedFuncExpression = false)
        {
            // This stub evaluates nothing: every call completes at once with Success false and an
            // explanatory message, whereas CefSharp runs the script and returns its result.
            return Task.FromResult(new JavascriptResponse
            {
                Success = false,
                Message = "No JavaScript engine in the CefSharp stand-in: script not evaluated: " + script
            });
        }

        private static string EncodeArgument(object arg)
        {
            switch (arg)
            {
                case null:
                    return "null";
                case bool b:
                    return b ? "true" : "false";
                case string _:
                case char _:
                    return Quote(arg.ToString());
                default:
                    return Convert.ToString(arg, CultureInfo.InvariantCulture);
            }
        }

        private static string Quote(string text)
        {
            var builder = new StringBuilder("\"");
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ' || c == '\u2028' || c == '\u2029')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            return builder.Append('"').ToString();
        }
    }
}
