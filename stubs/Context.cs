// Stand-in for the game's Context library: the application-wide value bundle.
using System.Collections.Generic;

namespace Context
{
    public class ApplicationContext
    {
        public static readonly ApplicationContext Instance = new ApplicationContext();
        private readonly Bundle _bundle = new Bundle();

        public Bundle GetBundle()
        {
            return this._bundle;
        }
    }

    public class Bundle
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void PutValue(string key, object value)
        {
            this._values[key] = value;
        }

        public T GetValue<T>(string key)
        {
            return this._values.TryGetValue(key, out object value) && value is T t ? t : default(T);
        }
    }
}
