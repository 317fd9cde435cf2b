// Stand-in for CefSharp: JavaScript object binding and script responses (no JavaScript engine).
using System;
using System.Collections.Generic;

namespace CefSharp
{
    public class BindingOptions
    {
    }

    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }

        public bool AlwaysInterceptAsynchronously { get; set; }
    }

    public interface IJavascriptObjectRepository
    {
        JavascriptBindingSettings Settings { get; }

        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);

        bool IsBound(string name);
    }

    internal sealed class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();

        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
            if (objects.ContainsKey(name))
            {
                throw new ArgumentException("Object already bound with name: " + name, nameof(name));
            }
            // Here isAsync and options are ignored and the object is only stored, whereas CefSharp
            // uses isAsync to expose the object's methods to JavaScript as promise-returning
            // functions.
            objects.Add(name, objectToBind);
        }

        public bool IsBound(string name)
        {
            return objects.ContainsKey(name);
        }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public object Result { get; set; }
    }
}
