/*
 * Client for an XML-over-HTTP messaging gateway. Each operation builds a packet with an auth
 * header and a body element, posts it to ServiceUri with WebClient.UploadString, and parses the
 * response into a PacketReply subclass. PacketReply reads the root's version and type and, for an
 * error, its code and description; subclasses read their own payload only on success.
 * Authentication is either plain credentials in every header or a session id, which
 * PreparePacketHeader fetches lazily through OpenSession and a change of Username discards. A
 * shared instance holds the credentials, endpoint and session that MessageAbstract.Send writes to.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Xml;

namespace GARMENIA
{
    public class WebService
    {
        /// <summary>
        /// Derived by PacketReply from the root's type attribute; Error is also set when the reply
        /// has no root element.
        /// </summary>
        public enum PacketReplyType { Ok = 1, Error }
        /// <summary>
        /// Plain puts userName and password on every header; Session puts a sessionId from
        /// OpenSession. Values start at 1, so an unset AuthMethod is 0 and behaves like Plain.
        /// </summary>
        public enum AuthMethodType { Plain = 1, Session }
        /// <summary>
        /// Values are distinct bits, but GetStatusReply assigns exactly one of them to each entry,
        /// never a combination.
        /// </summary>
        public enum GetStatusDeliveryStatusType { NotFound = 1, Delivered = 2, Failed = 4, Waiting = 8 }

        /// <summary>
        /// Immutable code and description from an error reply; PacketReply uses code -1 with an
        /// empty description when the reply has no root element.
        /// </summary>
        public sealed class PacketError
        {
            private readonly Int32 m_Code;
            private readonly String m_Description;

            public Int32 Code { get { return m_Code; } }
            public String Description { get { return m_Description; } }

            public PacketError(Int32 code, String description)
            {
                m_Code = code;
                m_Description = description;
            }
        }

        /// <summary>
        /// Base reply parser. Subclass constructors run this first and check PacketType before
        /// reading their own payload, so on error their fields stay null or default.
        /// </summary>
        public class PacketReply
        {
            protected readonly XmlDocument m_XmlDocument;
            protected readonly String m_PacketVersion;
            protected readonly PacketReplyType m_PacketType;
            protected readonly PacketError m_PacketError;

            public XmlDocument XmlDocument { get { return m_XmlDocument; } }
            public String PacketVersion { get { return m_PacketVersion; } }
            public PacketReplyType PacketType { get { return m_PacketType; } }
            public PacketError PacketError { get { return m_PacketError; } }

            public PacketReply(String xml)
            {
                m_XmlDocument = new XmlDocument();
                // A null resolver stops the parser from fetching external resources, such as DTDs,
                // that the reply references.
                m_XmlDocument.XmlResolver = null;
                // LoadXml throws XmlException for malformed text, so an unparsable response
                // surfaces as an exception, not as an Error reply.
                m_XmlDocument.LoadXml(xml);
                if (m_XmlDocument.DocumentElement == null)
                {
                    m_PacketType = PacketReplyType.Error;
                    m_PacketError = new PacketError(-1, "");
                    return;
                }

                // The root is expected to carry both a version and a type attribute.
                m_PacketVersion = m_XmlDocument.DocumentElement.Attributes["version"].InnerText;
                // Only the exact value "error" marks a failure; any other type value is treated as
                // Ok.
                if (m_XmlDocument.DocumentElement.Attributes["type"].Value == "error")
                {
                    m_PacketType = PacketReplyType.Error;
                    // An error packet must hold /packet/error/code as an integer and
                    // /packet/error/description.
                    m_PacketError = new PacketError(Int32.Parse(XmlDocument.SelectSingleNode("/packet/error/code").InnerText), XmlDocument.SelectSingleNode("/packet/error/description").InnerText);
                    return;
                }

                m_PacketType = PacketReplyType.Ok;
            }
        }

        public sealed class OpenSessionReply : PacketReply
        {
            private readonly String m_SessionID;

            public String SessionID { get { return m_SessionID; } }

            /// <summary>
            /// On an error reply SessionID stays null, which OpenSession treats as failure before
            /// reading it.
            /// </summary>
            public OpenSessionReply(String xml) : base(xml)
            {
                if (PacketType == PacketReplyType.Error)
                    return;

                m_SessionID = XmlDocument.SelectSingleNode("/packet/sessionId").InnerText;
            }
        }

        public sealed class SendMessageReply : PacketReply
        {
            private readonly String[] m_MessageIds;

            public String[] MessageIds { get { return m_MessageIds; } }

            public SendMessageReply(String xml) : base(xml)
            {
                if (PacketType == PacketReplyType.Error)
                    return;

                // SelectNodes gives an empty list when no msgId elements exist, so a success reply
                // without ids yields an empty array, not null; ids keep document order.
                var xmlMessageIds = XmlDocument.SelectNodes("/packet/msgIdList/msgId");
                if (xmlMessageIds == null)
                    return;

                m_MessageIds = new String[xmlMessageIds.Count];
                var index = 0;
                foreach (XmlNode messageId in xmlMessageIds)
                {
                    m_MessageIds[index++] = messageId.InnerText;
                }
            }
        }

        /// <summary>
        /// One status entry. FailedCode is null when ecode is empty, and DeliveredTime is null when
        /// date is empty or not in the expected layout.
        /// </summary>
        public sealed class GetStatusReplyReturn
        {
            private readonly GetStatusDeliveryStatusType m_Status;
            private readonly Int32? m_FailedCode;
            private readonly DateTime? m_DeliveredTime;

            public GetStatusDeliveryStatusType Status { get { return m_Status; } }
            public Int32? FailedCode { get { return m_FailedCode; } }
            public DateTime? DeliveredTime { get { return m_DeliveredTime; } }

            public GetStatusReplyReturn(GetStatusDeliveryStatusType status, Int32? failedCode, DateTime? deliveredTime)
            {
                m_Status = status;
                m_FailedCode = failedCode;
                m_DeliveredTime = deliveredTime;
            }
        }

        public sealed class GetStatusReply : PacketReply
        {
            private readonly GetStatusReplyReturn[] m_GetStatusReplies;

            public GetStatusReplyReturn[] GetStatusReplies { get { return m_GetStatusReplies; } }

            public GetStatusReply(String xml) : base(xml)
            {
                if (PacketType == PacketReplyType.Error)
                    return;

                // Each status element under msgStatusList becomes one entry in document order;
                // GetStatus(String) returns the first.
                var xmlReturns = XmlDocument.SelectNodes("/packet/msgStatusList/status");
                if (xmlReturns == null)
                    return;

                m_GetStatusReplies = new GetStatusReplyReturn[xmlReturns.Count];
                var index = 0;
                foreach (XmlNode xmlReturn in xmlReturns)
                {
                    var rawStatus = xmlReturn.SelectSingleNode("scode").InnerText;
                    GetStatusDeliveryStatusType status;
                    // Numeric and named codes are both accepted: "0" or "Delivered" gives
                    // Delivered, "1" or "Failed" gives Failed, "2" or "Waiting" gives Waiting, and
                    // anything else, such as "3", gives NotFound.
                    switch (rawStatus)
                    {
                        case "0":
                        case "Delivered":
                            status = GetStatusDeliveryStatusType.Delivered;
                            break;
                        case "1":
                        case "Failed":
                            status = GetStatusDeliveryStatusType.Failed;
                            break;
                        case "2":
                        case "Waiting":
                            status = GetStatusDeliveryStatusType.Waiting;
                            break;
                        default:
                            status = GetStatusDeliveryStatusType.NotFound;
                            break;
                    }

                    // The ecode and date elements must be present even when empty; a non-empty
                    // ecode must parse as an integer, so "5" gives 5.
                    var rawCode = xmlReturn.SelectSingleNode("ecode").InnerText;

                    Int32? code = null;
                    if (!string.IsNullOrEmpty(rawCode))
                        code = Int32.Parse(rawCode);

                    var date = default(DateTime);
                    var rawDate = xmlReturn.SelectSingleNode("date").InnerText;
                    // Only the exact layout yyyy-MM-dd HH:mm:ss is accepted, read with invariant
                    // culture and no time-zone adjustment; any other text leaves the time null
                    // instead of throwing.
                    var parsed = !string.IsNullOrEmpty(rawDate) && DateTime.TryParseExact(rawDate, "yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out date);

                    m_GetStatusReplies[index++] = new GetStatusReplyReturn(status, code, parsed ? (DateTime?)date : null);
                }
            }
        }

        /// <summary>
        /// Reads one message from fixed paths under /packet/getMessage/message; on success the
        /// getMessage element must exist, and once it has children all seven fields must be
        /// present.
        /// </summary>
        public sealed class GetMessageReply : PacketReply
        {
            private readonly Boolean m_IsEmpty;
            private readonly String m_MessageID;
            private readonly String m_From;
            private readonly String m_To;
            private readonly DateTime m_Date;
            private readonly String m_Type;
            private readonly String m_Subject;
            private readonly String m_Content;

            public Boolean IsEmpty { get { return m_IsEmpty; } }
            public String MessageID { get { return m_MessageID; } }
            public String From { get { return m_From; } }
            public String To { get { return m_To; } }
            public DateTime Date { get { return m_Date; } }
            public String Type { get { return m_Type; } }
            public String Subject { get { return m_Subject; } }
            public String Content { get { return m_Content; } }

            public GetMessageReply(String xml) : base(xml)
            {
                if (PacketType == PacketReplyType.Error)
                    return;

                // An empty getMessage element sets IsEmpty, leaving every other field null or
                // default.
                if (XmlDocument.SelectSingleNode("/packet/getMessage").ChildNodes.Count == 0)
                {
                    m_IsEmpty = true;
                    return;
                }

                m_IsEmpty = false;
                m_MessageID = XmlDocument.SelectSingleNode("/packet/getMessage/message/id").InnerText;
                m_From = XmlDocument.SelectSingleNode("/packet/getMessage/message/from").InnerText;
                m_To = XmlDocument.SelectSingleNode("/packet/getMessage/message/to").InnerText;
                var rawDate = XmlDocument.SelectSingleNode("/packet/getMessage/message/date").InnerText;
                // The fixed layout is tried first; otherwise DateTime.Parse with invariant culture
                // takes over and throws if it cannot read the text either.
                if (!DateTime.TryParseExact(rawDate, "yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out m_Date))
                    m_Date = DateTime.Parse(rawDate, DateTimeFormatInfo.InvariantInfo);
                m_Type = XmlDocument.SelectSingleNode("/packet/getMessage/message/type").InnerText;
                m_Subject = XmlDocument.SelectSingleNode("/packet/getMessage/message/subject").InnerText;
                m_Content = XmlDocument.SelectSingleNode("/packet/getMessage/message/content").InnerText;
            }
        }

        /// <summary>
        /// Ordered name/value pairs, each stored as a two-element array. The indexer scans linearly
        /// and returns the first match, so a repeated key yields its first value and an unknown key
        /// yields null.
        /// </summary>
        public sealed class GetAccountInfoIndexer : IEnumerable<KeyValuePair<String, String>>
        {
            private readonly String[][] m_Items;

            public String this[String key]
            {
                get
                {
                    foreach (var pair in m_Items)
                    {
                        if (pair[0] == key)
                            return pair[1];
                    }
                    return null;
                }
            }

            /// <summary>
            /// Yields every pair in stored order, duplicates included.
            /// </summary>
            public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
            {
                for (var index = 0; index < m_Items.Length; index++)
                {
                    yield return new KeyValuePair<string, string>(m_Items[index][0], m_Items[index][1]);
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public GetAccountInfoIndexer(String[][] items)
            {
                m_Items = items;
            }
        }

        public sealed class GetAccountInfoReply : PacketReply
        {
            private readonly GetAccountInfoIndexer m_Items;

            public GetAccountInfoIndexer Items { get { return m_Items; } }

            public GetAccountInfoReply(String xml) : base(xml)
            {
                if (PacketType == PacketReplyType.Error)
                    return;

                // Each child of accountInfo becomes a pair of its element name and text, so
                // <balance>12</balance> gives ("balance", "12"); the accountInfo element must
                // exist.
                var rawItems = XmlDocument.SelectSingleNode("/packet/accountInfo").ChildNodes;
                var items = new String[rawItems.Count][];
                var index = 0;
                foreach (XmlNode item in rawItems)
                {
                    items[index++] = new []{ item.Name, item.InnerText };
                }

                m_Items = new GetAccountInfoIndexer(items);
            }
        }

        /// <summary>
        /// Shared instance; the first constructor call or the first read of Instance sets it, and
        /// later instances do not replace it.
        /// </summary>
        protected static WebService m_Instance;
        protected String m_Username;
        protected String m_Password;
        /// <summary>
        /// Null or empty means a Session-mode header will call OpenSession before it is built.
        /// </summary>
        protected String m_SessionID;
        protected Uri m_ServiceUri;
        /// <summary>
        /// Defaults to 0, which is not Session, so packets carry plain credentials until Session is
        /// chosen.
        /// </summary>
        protected AuthMethodType m_AuthMethod;
        protected Encoding m_Encoding;
        protected Boolean m_ThrowExceptions;

        public static WebService Instance
        {
            get
            {
                // The constructor also assigns m_Instance, so this assignment stores the same
                // object again.
                if (m_Instance == null)
                {
                    m_Instance = new WebService();
                }
                return m_Instance;
            }
            protected set { m_Instance = value; }
        }

        public String Username
        {
            get { return m_Username; }
            // A different name drops the cached session id so the previous user's session is not
            // reused; setting the same name, or changing Password, keeps it.
            set { if (value != m_Username) m_SessionID = null; m_Username = value; }
        }

        public String Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        public String SessionID
        {
            get { return m_SessionID; }
            set { m_SessionID = value; }
        }

        public Uri ServiceUri
        {
            // Endpoint used whenever none has been set.
            get { if (m_ServiceUri == null) { m_ServiceUri = new Uri("http://gateway.example/sections/service/xmlpost/v2/default.aspx"); } return m_ServiceUri; }
            set { m_ServiceUri = value; }
        }

        public AuthMethodType AuthMethod
        {
            get { return m_AuthMethod; }
            set { m_AuthMethod = value; }
        }

        public Encoding Encoding { get { if (m_Encoding == null) { m_Encoding = Encoding.Default; } return m_Encoding; } set { m_Encoding = value; } }

        public Boolean ThrowExceptions { get { return m_ThrowExceptions; } set { m_ThrowExceptions = value; } }

        /// <summary>
        /// ThrowExceptions starts true, so SendMessage throws on an error reply unless the caller
        /// turns it off.
        /// </summary>
        public WebService()
        {
            if (m_Instance == null)
                m_Instance = this;
            m_ThrowExceptions = true;
        }

        public WebService(String username, String password) : this()
        {
            m_Username = username;
            m_Password = password;
        }

        public WebService(AuthMethodType authMethod, String username, String password) : this(username, password)
        {
            m_AuthMethod = authMethod;
        }

        public WebService(Uri serviceUri, String username, String password) : this(username, password)
        {
            m_ServiceUri = serviceUri;
        }

        public WebService(Uri serviceUri, AuthMethodType authMethod, String username, String password) : this(serviceUri, username, password)
        {
            m_AuthMethod = authMethod;
        }

        /// <summary>
        /// A fresh client per request; its UTF-8 Encoding applies to the uploaded packet and to
        /// decoding the response.
        /// </summary>
        public WebClient GetWebClient()
        {
            return new WebClient
            {
                Encoding = Encoding.UTF8
            };
        }

        protected XmlDocument PreparePacketHeader()
        {
            return PreparePacketHeader(false);
        }

        /// <summary>
        /// With forcePlainAuth set, which OpenSession does, the session branch is skipped, so
        /// opening a session never recurses into itself.
        /// </summary>
        protected XmlDocument PreparePacketHeader(Boolean forcePlainAuth)
        {
            var useSessionID = !forcePlainAuth && AuthMethod == AuthMethodType.Session;

            // If OpenSession fails, useSessionID becomes false and this same packet carries plain
            // credentials instead.
            if (useSessionID && string.IsNullOrEmpty(SessionID))
                useSessionID = OpenSession();

            var xmlDocument = new XmlDocument();
            // Fixed template: the body is empty and each operation appends its own element under
            // it.
            xmlDocument.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n" +
                                "<packet version=\"1.0\">\r\n" +
                                "    <header>\r\n" +
                                "        <auth />\r\n" +
                                "    </header>\r\n" +
                                "    <body>\r\n" +
                                "    </body>\r\n" +
                                "</packet>");

            // ReSharper disable PossibleNullReferenceException
            // ReSharper disable SuggestUseVarKeywordEvident
            var auth = (XmlElement)xmlDocument.SelectSingleNode("/packet/header/auth");
            // ReSharper restore SuggestUseVarKeywordEvident

            if (!useSessionID)
            {
                // Plain mode sends the user name and password as attributes on every packet.
                auth.SetAttribute("userName", Username);
                auth.SetAttribute("password", Password);
                return xmlDocument;
            }

            // Session mode sends only the cached id.
            auth.SetAttribute("sessionId", SessionID);
            return xmlDocument;
            // ReSharper restore PossibleNullReferenceException
        }

        public bool OpenSession(String username, String password)
        {
            // The Username setter may already clear the session id; OpenSession clears it
            // regardless.
            Username = username;
            Password = password;
            return OpenSession();
        }

        /// <summary>
        /// Open session.
        /// </summary>
        /// <returns>When method succesfuly done, you can use SessionID for get credentials.</returns>
        public Boolean OpenSession()
        {
            // Clearing first leaves no stale id after a failure, so the next Session-mode header
            // tries to open a session again.
            SessionID = null;

            var xmlPacket = PreparePacketHeader(true);
            if (xmlPacket.DocumentElement == null)
                return false;

            var xmlSubmitBody = xmlPacket.SelectSingleNode("/packet/body") as XmlElement;
            if (xmlSubmitBody == null)
                return false;

            var xmlOpenSession = xmlPacket.CreateElement("openSession");
            xmlSubmitBody.AppendChild(xmlOpenSession);

            // UploadString posts the packet and blocks until the response arrives; transport
            // failures surface as WebException.
            var reply = new OpenSessionReply(GetWebClient().UploadString(ServiceUri, xmlPacket.OuterXml));
            if (reply.PacketType == PacketReplyType.Error)
                return false;

            SessionID = reply.SessionID;
            return true;
        }

        /// <summary>
        /// Returns null on an error reply, so the server's error code is not available to the
        /// caller.
        /// </summary>
        public GetAccountInfoIndexer GetAccountInfo()
        {
            var xmlPacket = PreparePacketHeader();
            if (xmlPacket.DocumentElement == null)
                return null;

            var xmlSubmitBody = xmlPacket.SelectSingleNode("/packet/body") as XmlElement;
            if (xmlSubmitBody == null)
                return null;

            var xmlGetAccountInfo = xmlPacket.CreateElement("getAccountInfo");
            xmlSubmitBody.AppendChild(xmlGetAccountInfo);

            var reply = new GetAccountInfoReply(GetWebClient().UploadString(ServiceUri, xmlPacket.OuterXml));
            if (reply.PacketType == PacketReplyType.Error)
                return null;

            return reply.Items;
        }

        /// <summary>
        /// Unlike the other calls, an error reply is returned rather than replaced by null, so
        /// callers check PacketType; messageIds must not be null.
        /// </summary>
        public GetStatusReply GetStatus(String[] messageIds)
        {
            var xmlPacket = PreparePacketHeader();
            if (xmlPacket.DocumentElement == null)
                return null;

            var xmlSubmitBody = xmlPacket.SelectSingleNode("/packet/body") as XmlElement;
            if (xmlSubmitBody == null)
                return null;

            var xmlGetStatus = xmlPacket.CreateElement("getStatus");
            xmlSubmitBody.AppendChild(xmlGetStatus);

            var xmlMessageIds = xmlPacket.CreateElement("msgIdList");
            xmlGetStatus.AppendChild(xmlMessageIds);

            // One msgId element per id, in the given order.
            foreach (var messageId in messageIds)
            {
                var xmlMessageId = xmlPacket.CreateElement("msgId");
                xmlMessageId.InnerText = messageId;
                xmlMessageIds.AppendChild(xmlMessageId);
            }

            return new GetStatusReply(GetWebClient().UploadString(ServiceUri, xmlPacket.OuterXml));
        }

        /// <summary>
        /// Returns null when the reply is an error, since GetStatusReplies is then null, or when it
        /// lists no entries.
        /// </summary>
        public GetStatusReplyReturn GetStatus(String messageId)
        {
            var getStatusReply = GetStatus(new[] { messageId });
            return getStatusReply == null || getStatusReply.GetStatusReplies == null || getStatusReply.GetStatusReplies.Length == 0 ? null : getStatusReply.GetStatusReplies[0];
        }

        /// <summary>
        /// Returns null on an error reply; otherwise the caller checks IsEmpty before reading the
        /// message fields.
        /// </summary>
        public GetMessageReply GetMessage()
        {
            var xmlPacket = PreparePacketHeader();
            if (xmlPacket.DocumentElement == null)
                return null;

            var xmlSubmitBody = xmlPacket.SelectSingleNode("/packet/body") as XmlElement;
            if (xmlSubmitBody == null)
                return null;

            var xmlGetMessage = xmlPacket.CreateElement("getMessage");
            xmlSubmitBody.AppendChild(xmlGetMessage);

            var reply = new GetMessageReply(GetWebClient().UploadString(ServiceUri, xmlPacket.OuterXml));
            if (reply.PacketType == PacketReplyType.Error)
                return null;

            return reply;
        }

        /// <summary>
        /// Sends an empty moveNextMessage element and returns the bare reply, or null on an error
        /// reply.
        /// </summary>
        public PacketReply MoveNextMessage()
        {
            var xmlPacket = PreparePacketHeader();
            if (xmlPacket.DocumentElement == null)
                return null;

            var xmlSubmitBody = xmlPacket.SelectSingleNode("/packet/body") as XmlElement;
            if (xmlSubmitBody == null)
                return null;

            var xmlMoveNextMessage = xmlPacket.CreateElement("moveNextMessage");
            xmlSubmitBody.AppendChild(xmlMoveNextMessage);

            var reply = new PacketReply(GetWebClient().UploadString(ServiceUri, xmlPacket.OuterXml));
            if (reply.PacketType == PacketReplyType.Error)
                return null;

            return reply;
        }

        /// <summary>
        /// Send message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <returns>If Message Identifier is not null, when method succesfuly done, you can use Message Identifier for get message status.</returns>
        public IMessage SendMessage(IMessage message)
        {
            // Compile runs first so a subclass such as MmsMessage can build Message before it is
            // written into the data element.
            message.Compile();

            var xmlPacket = PreparePacketHeader();
            if (xmlPacket.DocumentElement == null)
                return null;

            // ReSharper disable PossibleNullReferenceException
            // ReSharper disable SuggestUseVarKeywordEvident
            var xmlSubmitBody = xmlPacket.SelectSingleNode("/packet/body") as XmlElement;
            // ReSharper restore SuggestUseVarKeywordEvident

            if (xmlSubmitBody == null)
                return null;
            // ReSharper restore PossibleNullReferenceException

            var xmlSubmit = xmlPacket.CreateElement("sendMessage");
            xmlSubmitBody.AppendChild(xmlSubmit);

            var xmlType = xmlPacket.CreateElement("type");
            xmlType.InnerText = message.MessageType;
            xmlSubmit.AppendChild(xmlType);

            // The from element is left out when Originator is null or empty.
            if (!string.IsNullOrEmpty(message.Originator))
            {
                var xmlFrom = xmlPacket.CreateElement("from");
                xmlFrom.InnerText = message.Originator;
                xmlSubmit.AppendChild(xmlFrom);
            }

            var xmlTo = xmlPacket.CreateElement("to");
            // Recipients must not be null; entries are joined with semicolons, so ["a", "b"] gives
            // "a;b".
            xmlTo.InnerText = string.Join(";", message.Recipients.ToArray());
            xmlSubmit.AppendChild(xmlTo);

            if (message.SendDate.HasValue)
            {
                var xmlSendDate = xmlPacket.CreateElement("sendDate");
                // ToUniversalTime treats Local and Unspecified values as local time and leaves Utc
                // values unchanged; the text carries no zone marker.
                xmlSendDate.InnerText = message.SendDate.Value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
                xmlSubmit.AppendChild(xmlSendDate);
            }

            if (message.ValidityPeriod.HasValue)
            {
                var xmlValidity = xmlPacket.CreateElement("validityPeriod");
                // Whole seconds, truncated: 90.7 seconds gives "90" and one hour gives "3600".
                xmlValidity.InnerText = ((Int64)message.ValidityPeriod.Value.TotalSeconds).ToString();
                xmlSubmit.AppendChild(xmlValidity);
            }

            if (!string.IsNullOrEmpty(message.Subject))
            {
                var xmlSubject = xmlPacket.CreateElement("subject");
                xmlSubject.InnerText = message.Subject;
                xmlSubmit.AppendChild(xmlSubject);
            }

            var xmlData = xmlPacket.CreateElement("data");
            // InnerText escapes markup characters, so a compiled MMS body is sent as text inside
            // data.
            xmlData.InnerText = message.Message;
            xmlSubmit.AppendChild(xmlData);

            var reply = new SendMessageReply(GetWebClient().UploadString(ServiceUri, xmlPacket.OuterXml));
            // PacketError and MessageIds go on a clone, so the passed message keeps its fields
            // apart from what Compile changed.
            var returnMessage = (IMessage)message.Clone();

            if (reply.PacketType == PacketReplyType.Error)
            {
                returnMessage.PacketError = reply.PacketError;
                // With ThrowExceptions set, an error reply becomes an Exception carrying the
                // server's description; otherwise the clone comes back with PacketError set.
                if (ThrowExceptions)
                {
                    throw new Exception(returnMessage.PacketError.Description);
                }
                return returnMessage;
            }

            // MessageIds from the reply, empty when the server listed none.
            returnMessage.MessageIds = reply.MessageIds;

            return returnMessage;
        }
    }
}
