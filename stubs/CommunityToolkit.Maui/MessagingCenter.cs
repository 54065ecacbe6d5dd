// Stand-in for MessagingCenter, which MAUI 10 no longer makes public. Subscribers are held weakly,
// so a subscriber that is gone gets no more messages.
using System.Runtime.CompilerServices;

namespace Microsoft.Maui.Controls
{
    public static class MessagingCenter
    {
        static readonly ConditionalWeakTable<object, List<(string Message, Type Sender, Action<object> Callback)>> Subscriptions = new();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
        {
            lock (Subscriptions)
                Subscriptions.GetOrCreateValue(subscriber).Add((message, typeof(TSender), sender => callback((TSender)sender)));
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            List<Action<object>> callbacks;
            lock (Subscriptions)
                callbacks = Subscriptions.SelectMany(s => s.Value)
                    .Where(s => s.Message == message && s.Sender.IsInstanceOfType(sender))
                    .Select(s => s.Callback).ToList();
            foreach (var callback in callbacks)
                callback(sender);
        }
    }
}
