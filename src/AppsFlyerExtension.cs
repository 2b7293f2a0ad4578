/*
 * Builds one named event with string parameters and sends it through AppsFlyer's rich event call,
 * logging the event name first.
 */
using System.Collections.Generic;

public class AppsFlyerExtension
{
    public class AppsFlyerTrackingEvent
    {
        string _eventName;
        Dictionary<string, string> _args;

        public AppsFlyerTrackingEvent(string eventName)
        {
            _eventName = eventName;
            _args = new Dictionary<string, string>();
        }

        public void Add(string key, string value)
        {
            // Only pairs where both key and value pass IsNotEmpty are kept, and a repeated key
            // throws from Dictionary.Add.
            if (key.IsNotEmpty() && value.IsNotEmpty())
            {
                _args.Add(key, value);
            }
        }

        public void Send()
        {
            if (_args != null && _args.Count > 0)
            {
                // The success flag is added only when at least one parameter was kept.
                _args.Add("success", "true");
            }

            FC.Debug.Log("AppsFlyerTrackingEvent.Send: " + _eventName);

            AppsFlyer.trackRichEvent(_eventName, _args);
        }
    }
}
