// Stand-in for com.ootii.Messages, the message dispatcher: listeners by message type, messages delivered
// at once to the listeners registered when they are sent.
using System.Collections.Generic;

namespace com.ootii.Messages
{
    public interface IMessage
    {
        string Type { get; }
        object Sender { get; }
        object Data { get; }
    }

    public delegate void MessageHandler(IMessage rMessage);

    public static class MessageDispatcher
    {
        class Message : IMessage
        {
            public string Type { get; set; }
            public object Sender { get; set; }
            public object Data { get; set; }
        }

        static readonly Dictionary<string, List<MessageHandler>> listeners = new Dictionary<string, List<MessageHandler>>();

        public static void AddListener(string rMessageType, MessageHandler rHandler)
        {
            if (!listeners.ContainsKey(rMessageType)) listeners[rMessageType] = new List<MessageHandler>();
            listeners[rMessageType].Add(rHandler);
        }

        /// <summary>Handlers are compared by equality, so a new delegate for the same method and target removes the old one.</summary>
        public static void RemoveListener(string rMessageType, MessageHandler rHandler)
        {
            if (listeners.TryGetValue(rMessageType, out List<MessageHandler> handlers)) handlers.Remove(rHandler);
        }

        public static void SendMessage(string rType) { SendMessage(null, rType, null); }

        public static void SendMessage(object rSender, string rType, object rData, float rDelay = 0f)
        {
            if (!listeners.TryGetValue(rType, out List<MessageHandler> handlers)) return;
            Message message = new Message { Type = rType, Sender = rSender, Data = rData };
            foreach (MessageHandler handler in handlers.ToArray()) handler(message);
        }

        internal static void Reset() { listeners.Clear(); }
    }
}
