// STAND-IN, not the real service: a small working replacement of the outside XML-post messaging
// gateway that GARMENIA.WebService posts its packets to. It serves one account, keeps what it is
// sent in memory, reaches no handset, and answers in the packet format WebService's replies parse.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace GARMENIA.Stubs
{
    public class GatewayStub : IDisposable
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        private sealed class StoredMessage
        {
            public string Id, Type, From, To, Subject, Data, SendDate, ValidityPeriod;
            public DateTime Arrived;
        }

        private readonly HttpListener m_Listener = new HttpListener();
        private readonly string m_Username;
        private readonly string m_Password;
        private readonly string m_Number;
        private readonly Dictionary<string, StoredMessage> m_Sent = new Dictionary<string, StoredMessage>();
        private readonly List<StoredMessage> m_Inbox = new List<StoredMessage>();
        private readonly HashSet<string> m_Sessions = new HashSet<string>();
        private int m_LastId;

        /// <summary>
        /// Listens on the given prefix (such as http://127.0.0.1:8080/) for the one account given.
        /// </summary>
        public GatewayStub(string prefix, string username, string password, string number)
        {
            m_Username = username;
            m_Password = password;
            m_Number = number;
            m_Listener.Prefixes.Add(prefix);
            m_Listener.Start();
        }

        /// <summary>
        /// Answers requests one by one until the stub is disposed.
        /// </summary>
        public void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_Listener.GetContext(); }
                catch (Exception) { return; }

                string request;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    request = reader.ReadToEnd();

                var reply = Encoding.UTF8.GetBytes(Answer(request).ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        private XElement Answer(string request)
        {
            XElement packet;
            try { packet = XElement.Parse(request); }
            catch (Exception) { return Error(1, "Malformed packet"); }

            var auth = packet.Element("header")?.Element("auth");
            var session = (string)auth?.Attribute("sessionId");
            if (session != null ? !m_Sessions.Contains(session) : (string)auth?.Attribute("userName") != m_Username || (string)auth?.Attribute("password") != m_Password)
                return Error(2, "Invalid user name or password");

            var command = packet.Element("body")?.Elements().FirstOrDefault();
            switch (command?.Name.LocalName)
            {
                case "openSession":
                    session = Guid.NewGuid().ToString("N");
                    m_Sessions.Add(session);
                    return Ok(new XElement("sessionId", session));
                case "getAccountInfo":
                    return Ok(new XElement("accountInfo",
                        new XElement("userName", m_Username),
                        new XElement("number", m_Number),
                        new XElement("sentMessages", m_Sent.Count)));
                case "sendMessage":
                    return SendMessage(command);
                case "getStatus":
                    return Ok(new XElement("msgStatusList", command.Descendants("msgId").Select(id => Status(id.Value))));
                case "getMessage":
                    var message = m_Inbox.FirstOrDefault();
                    return Ok(new XElement("getMessage", message == null ? null : new XElement("message",
                        new XElement("id", message.Id),
                        new XElement("from", message.From),
                        new XElement("to", message.To),
                        new XElement("date", message.Arrived.ToString(DateFormat, CultureInfo.InvariantCulture)),
                        new XElement("type", message.Type),
                        new XElement("subject", message.Subject),
                        new XElement("content", message.Data))));
                case "moveNextMessage":
                    if (m_Inbox.Count > 0)
                        m_Inbox.RemoveAt(0);
                    return Ok();
            }
            return Error(3, "Unknown command");
        }

        private XElement SendMessage(XElement command)
        {
            var recipients = ((string)command.Element("to") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (recipients.Length == 0)
                return Error(4, "No recipient");

            var ids = new List<XElement>();
            foreach (var recipient in recipients)
            {
                var message = new StoredMessage
                {
                    Id = (++m_LastId).ToString(CultureInfo.InvariantCulture),
                    Type = (string)command.Element("type"),
                    From = (string)command.Element("from") ?? m_Number,
                    To = recipient.Trim(),
                    Subject = (string)command.Element("subject") ?? "",
                    Data = (string)command.Element("data") ?? "",
                    SendDate = (string)command.Element("sendDate"),
                    ValidityPeriod = (string)command.Element("validityPeriod"),
                    Arrived = DateTime.UtcNow
                };
                m_Sent.Add(message.Id, message);
                if (message.To == m_Number)
                    m_Inbox.Add(message);
                ids.Add(new XElement("msgId", message.Id));
            }
            return Ok(new XElement("msgIdList", ids));
        }

        private XElement Status(string id)
        {
            StoredMessage message;
            var known = m_Sent.TryGetValue(id, out message);
            var delivered = known && message.To == m_Number;
            return new XElement("status",
                new XElement("msgId", id),
                new XElement("scode", !known ? "NotFound" : delivered ? "Delivered" : "Waiting"),
                new XElement("ecode", ""),
                new XElement("date", delivered ? message.Arrived.ToString(DateFormat, CultureInfo.InvariantCulture) : ""));
        }

        private static XElement Ok(params object[] content)
        {
            return new XElement("packet", new XAttribute("version", "1.0"), new XAttribute("type", "ok"), content);
        }

        private static XElement Error(int code, string description)
        {
            return new XElement("packet", new XAttribute("version", "1.0"), new XAttribute("type", "error"),
                new XElement("error", new XElement("code", code), new XElement("description", description)));
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: mono GatewayStub.exe http://127.0.0.1:PORT/ USERNAME PASSWORD NUMBER");
                return 2;
            }
            using (var stub = new GatewayStub(args[0], args[1], args[2], args[3]))
            {
                Console.WriteLine("Gateway stand-in listening on " + args[0]);
                stub.Serve();
            }
            return 0;
        }
    }
}
