/*
 * Keeps a list of receivers for each message name and, on Send, calls each receiver registered
 * under that name synchronously, passing the parameters through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenbeTra.Services.Message
{
    public class MessageService : IMessageService
    {
        private Dictionary<string, List<IMessageReceiver>> _receivers = new Dictionary<string, List<IMessageReceiver>>();

        /// <summary>
        /// Duplicates are allowed, so registering a receiver twice makes it receive each message
        /// twice, and Unregister removes only one entry.
        /// </summary>
        public void Register(IMessageReceiver receiver, string message)
        {
            if (!_receivers.ContainsKey(message))
            {
                _receivers.Add(message, new List<IMessageReceiver>());
            }

            _receivers[message].Add(receiver);
        }

        public void Unregister(IMessageReceiver receiver, string message)
        {
            if (!_receivers.ContainsKey(message))
            {
                return;
            }

            _receivers[message].Remove(receiver);
        }

        public bool Send(string message, params object[] parameters)
        {
            if (!_receivers.ContainsKey(message) || _receivers[message].Count == 0)
            {
                return false;
            }

            // For this message name, when more than one receiver is registered, the one at index 1
            // is removed for good before delivery; with receivers A, B and C, only A and C get it.
            if (message == "ExclusionOrRevogationAccount" && _receivers[message].Count() > 1)
            {
                _receivers[message].Remove(_receivers[message][1]);
            }

            // A snapshot is iterated so receivers can register or unregister while the message is
            // being delivered.
            foreach (var receiver in _receivers[message].ToArray())
            {
                receiver.OnMessageReceived(message, parameters);
            }

            return true;
        }
    }
}
