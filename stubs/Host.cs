// Stand-in for the host's libraries (UC.AddinHost, UC.Common): a host raising the events that lines name; printed logs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UC.AddinHost.Models.CallsChangedEventModel;
using UC.Common;

namespace UC.AddinHost.Models.CallsChangedEventModel
{
    public enum CallState { Ringing, Waiting, Connected }
    public class Call { public CallState CallState; }
    public class CallsChangedModel { public List<Call> Calls; }
}

namespace UC.AddinHost
{
    public enum EventType { CallsChanged, AddinHookStateChanged }
    public class AddinHostEventEventArgs : EventArgs { public (EventType EventType, object Payload) Event; }
    public interface IAddinHost { event EventHandler<AddinHostEventEventArgs> Event; HookState HookState { get; } }

    public class Host : IAddinHost
    {
        public event EventHandler<AddinHostEventEventArgs> Event;
        public HookState HookState { get; private set; }

        public void Send(string line)
        {
            var words = line.Split(' ');
            if (words[0] == "calls")
            {
                var calls = words.Skip(1).Select(w => new Call { CallState = (CallState)Enum.Parse(typeof(CallState), w) });
                Raise(EventType.CallsChanged, new CallsChangedModel { Calls = calls.ToList() });
            }
            else if (words[0] == "hook")
            {
                HookState = (HookState)Enum.Parse(typeof(HookState), words[1]);
                Raise(EventType.AddinHookStateChanged, HookState);
            }
        }

        private void Raise(EventType type, object payload) => Event?.Invoke(this, new() { Event = (type, payload) });
    }
}

namespace UC.Common
{
    public enum HookState { OnHook, OffHook }
}

namespace UC.Common.Addin
{
    public class AddinDescriptionAttribute(string name) : Attribute
    {
        public string Description { get; set; }
    }

    public interface IAddinConfigControl { string Configuration { get; set; } }

    public abstract class AddinBase(string name, string description)
    {
        public abstract Task Load(string cfg);
        public abstract Task Unload();
        public abstract IAddinConfigControl CreateConfigControl();
    }
}

namespace UC.Common.Analytics
{
    public class Analyst
    {
        public static Analyst Current { get; } = new();
        public void TrackEvent(string name, Dictionary<string, string> args) => Console.WriteLine($"analytics: {name} {string.Join(" ", args)}");
    }
}

namespace UC.Common.Logging
{
    public static class Logger
    {
        public static void Trace(string message) => Console.WriteLine("trace: " + message);
        public static void Exception(Exception exc) => Console.WriteLine("error: " + exc.Message);
    }
}

namespace UC.Common.Utils
{
    public static class DictionaryUtils
    {
        public static Dictionary<string, string> CreateStringDictionary() => new();
    }
}

namespace UC.Common.Extensions
{
    public static class Extensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
        public static T DeserializeFromJson<T>(this string json) => JsonConvert.DeserializeObject<T>(json);
        public static T Cast<T>(this object value) where T : class => value as T;

        public static Dictionary<string, string> AddInline(this Dictionary<string, string> args, string key, string value)
        {
            args.Add(key, value);
            return args;
        }
    }
}
