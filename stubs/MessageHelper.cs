// Stand-in for the game's MessageHelper message bus.
using System;
using System.Collections.Generic;

namespace MessageHelper
{
    public static class MessageHelper
    {
        private static readonly Dictionary<string, List<Delegate>> Listeners = new Dictionary<string, List<Delegate>>();

        public static void AddListener(string msg, Action callback)
        {
            Add(msg, callback);
        }

        public static void AddListener<T>(string msg, Action<T> callback)
        {
            Add(msg, callback);
        }

        public static void RemoveListener(string msg, Action callback)
        {
            Remove(msg, callback);
        }

        public static void RemoveListener<T>(string msg, Action<T> callback)
        {
            Remove(msg, callback);
        }

        public static void BroadcastMsg(string msg)
        {
            foreach (Action callback in Snapshot<Action>(msg))
            {
                callback();
            }
        }

        public static void BroadcastMsg<T>(string msg, T arg)
        {
            foreach (Action<T> callback in Snapshot<Action<T>>(msg))
            {
                callback(arg);
            }
        }

        private static void Add(string msg, Delegate callback)
        {
            if (!Listeners.TryGetValue(msg, out List<Delegate> list))
            {
                Listeners[msg] = list = new List<Delegate>();
            }
            list.Add(callback);
        }

        private static void Remove(string msg, Delegate callback)
        {
            if (Listeners.TryGetValue(msg, out List<Delegate> list))
            {
                list.Remove(callback);
            }
        }

        // a copy: a listener may remove itself while it is called
        private static List<T> Snapshot<T>(string msg)
        {
            List<T> result = new List<T>();
            if (Listeners.TryGetValue(msg, out List<Delegate> list))
            {
                foreach (Delegate callback in list)
                {
                    if (callback is T typed)
                    {
                        result.Add(typed);
                    }
                }
            }
            return result;
        }
    }
}
