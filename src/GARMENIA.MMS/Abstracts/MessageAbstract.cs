/*
 * Base for outgoing messages. It holds the shared envelope fields and leaves the type name, body
 * text and length to subclasses. Each Send overload locks the shared WebService.Instance, writes
 * any endpoint, auth method or credentials it was given onto it, and passes this message to
 * SendMessage. Values an overload does not set stay on the shared instance from earlier calls.
 * SendMessage calls Compile before reading Message and returns a clone carrying the reply's ids or
 * error, which Send casts to T.
 */
using System;
using System.Collections.Generic;

namespace GARMENIA
{
    /// <summary>
    /// T is meant to be the concrete subclass, so every Send returns that type without a cast by
    /// the caller.
    /// </summary>
    public abstract class MessageAbstract<T> : IMessage, ICloneable where T : class
    {
        protected List<String> m_Recipients;

        public String Originator { get; set; }

        public List<String> Recipients
        {
            get { return m_Recipients; }
            set { m_Recipients = value; }
        }

        public DateTime? SendDate { get; set; }

        public TimeSpan? ValidityPeriod { get; set; }

        public String Subject { get; set; }

        public abstract String MessageType { get; }

        public abstract String Message { get; set; }

        public WebService.PacketError PacketError { get; set; }

        public String[] MessageIds { get; set; }

        public abstract Int32 Length { get; }

        protected MessageAbstract()
        {
            m_Recipients = new List<string>();
        }

        public Object Clone()
        {
            var clone = (MessageAbstract<T>)MemberwiseClone();
            // MemberwiseClone copies only the list reference, so the recipients list is duplicated
            // here and the clone SendMessage returns does not share it with the original; a null
            // list stays null.
            clone.m_Recipients = m_Recipients == null ? null : new List<String>(m_Recipients);
            return clone;
        }

        /// <summary>
        /// Does nothing by default; SendMessage calls it before reading Message, so subclasses
        /// build their body here.
        /// </summary>
        public virtual void Compile()
        {
        }

        #region #Send

        public T Send(Uri serviceUri, String username, String password)
        {
            // The lock covers both the setting writes and the send, so another thread using Send
            // cannot swap credentials or endpoint in between.
            lock (WebService.Instance)
            {
                WebService.Instance.ServiceUri = serviceUri;
                // Assigning a different user name clears the instance's cached session id, so a
                // Session-mode send opens a new session for this user.
                WebService.Instance.Username = username;
                WebService.Instance.Password = password;
                // The 'as' cast yields null when SendMessage returns null, which happens if the
                // packet body cannot be built.
                return WebService.Instance.SendMessage(this) as T;
            }
        }

        public T Send(Uri serviceUri, WebService.AuthMethodType authMethod, String username, String password)
        {
            lock (WebService.Instance)
            {
                WebService.Instance.ServiceUri = serviceUri;
                WebService.Instance.AuthMethod = authMethod;
                WebService.Instance.Username = username;
                WebService.Instance.Password = password;
                return WebService.Instance.SendMessage(this) as T;
            }
        }

        public T Send(WebService.AuthMethodType authMethod, String username, String password)
        {
            lock (WebService.Instance)
            {
                WebService.Instance.AuthMethod = authMethod;
                WebService.Instance.Username = username;
                WebService.Instance.Password = password;
                return WebService.Instance.SendMessage(this) as T;
            }
        }

        public T Send(String username, String password)
        {
            lock (WebService.Instance)
            {
                WebService.Instance.Username = username;
                WebService.Instance.Password = password;
                return WebService.Instance.SendMessage(this) as T;
            }
        }

        /// <summary>
        /// Uses whatever endpoint, auth method and credentials were last left on the shared
        /// instance.
        /// </summary>
        public T Send()
        {
            lock (WebService.Instance)
            {
                return WebService.Instance.SendMessage(this) as T;
            }
        }

        #endregion
    }
}
