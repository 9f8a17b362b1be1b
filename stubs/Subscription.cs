// Stand-in for GroupLab.GTNetworking's subscriptions: Notified is raised, on the thread that opened
// the dictionary, for each write another client makes to the key equal to Pattern.
using System;

namespace GroupLab.GTNetworking
{
    public delegate void SubscriptionEventHandler(object sender, SubscriptionEventArgs e);

    public class SubscriptionEventArgs : EventArgs
    {
        public SubscriptionEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class Subscription
    {
        public SharedDictionary Dictionary { get; set; }
        public string Pattern { get; set; }
        public event SubscriptionEventHandler Notified;

        public void BeginInit()
        {
            if (Dictionary != null)
                Dictionary.Changed -= Dictionary_Changed;
        }

        public void EndInit()
        {
            Dictionary.Changed += Dictionary_Changed;
        }

        private void Dictionary_Changed(string key, object value)
        {
            if (key == Pattern && Notified != null)
                Notified(this, new SubscriptionEventArgs(value));
        }
    }
}
