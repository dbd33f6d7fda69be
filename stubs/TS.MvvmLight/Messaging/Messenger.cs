// Stand-in for the maker's TS.MvvmLight library: the message bus the pages and dialogs talk through.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TS.MvvmLight.Messaging
{
    /// <summary>
    ///     Delivers a message to every handler registered for its exact type and an equal token
    ///     (no token reaches only registrations without one), synchronously on the sending thread.
    /// </summary>
    public class Messenger
    {
        private class Registration
        {
            public object Recipient;
            public Type MessageType;
            public object Token;
            public Delegate Action;
        }

        private readonly List<Registration> _registrations = new();
        private readonly object _lock = new();

        /// <summary>
        ///     The program-wide bus.
        /// </summary>
        public static Messenger Default { get; } = new();

        /// <summary>
        ///     Registers the action for messages of the type sent without a token.
        /// </summary>
        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            Register(recipient, null, action);
        }

        /// <summary>
        ///     Registers the action for messages of the type sent with an equal token; every
        ///     registration is thread-safe here, so isThreadSafe changes nothing.
        /// </summary>
        public void Register<TMessage>(object recipient, object token, Action<TMessage> action, bool isThreadSafe = false)
        {
            lock (_lock)
            {
                _registrations.Add(new Registration { Recipient = recipient, MessageType = typeof(TMessage), Token = token, Action = action });
            }
        }

        /// <summary>
        ///     Sends the message to the registrations without a token.
        /// </summary>
        public void Send<TMessage>(TMessage message)
        {
            Send(message, null);
        }

        /// <summary>
        ///     Sends the message to the registrations with an equal token.
        /// </summary>
        public void Send<TMessage>(TMessage message, object token)
        {
            List<Registration> targets;
            lock (_lock)
            {
                targets = _registrations.Where(r => r.MessageType == typeof(TMessage) && Equals(r.Token, token)).ToList();
            }

            foreach (var target in targets)
            {
                ((Action<TMessage>)target.Action)(message);
            }
        }

        /// <summary>
        ///     Removes all registrations of the recipient.
        /// </summary>
        public void Unregister(object recipient)
        {
            lock (_lock)
            {
                _registrations.RemoveAll(r => ReferenceEquals(r.Recipient, recipient));
            }
        }

        /// <summary>
        ///     Removes the recipient's registrations for the message type and token.
        /// </summary>
        public void Unregister<TMessage>(object recipient, object token)
        {
            lock (_lock)
            {
                _registrations.RemoveAll(r => ReferenceEquals(r.Recipient, recipient) && r.MessageType == typeof(TMessage) && Equals(r.Token, token));
            }
        }
    }
}
