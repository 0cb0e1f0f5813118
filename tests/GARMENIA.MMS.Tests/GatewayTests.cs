/*
 * Runs each test against a new GatewayStub, served on a background thread on a free loopback port.
 * The shared WebService.Instance is pointed at that stub with plain credentials and
 * ThrowExceptions on. Every test changes settings on that one shared instance, so parallel runs
 * are turned off for the "Gateway" collection. Otherwise one test's settings could leak into
 * another. Disposing the test closes the stub's listener, which ends its Serve loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GARMENIA.Stubs;
using Xunit;

namespace GARMENIA.MMS.Tests
{
    /// <summary>
    /// Calls that talk to the gateway, run against its stand-in on a free 127.0.0.1 port.
    /// </summary>
    [CollectionDefinition("Gateway", DisableParallelization = true)]
    public class GatewayCollection
    {
    }

    [Collection("Gateway")]
    public class GatewayTests : IDisposable
    {
        private const string Own = "905550000001";
        private const string Other = "905550000002";

        private readonly GatewayStub m_Gateway;
        private readonly Uri m_Uri;
        /// <summary>
        /// This is a singleton. The constructor resets only the address, the credentials,
        /// ThrowExceptions and AuthMethod, so any other state set by a test carries over to later
        /// tests.
        /// </summary>
        private readonly WebService m_Service = WebService.Instance;

        public GatewayTests()
        {
            // Binding to port 0 lets the system pick a free port. The probe is stopped so the stub
            // can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // The stub listens on the root prefix, so requests to this deeper path also reach it.
            m_Uri = new Uri("http://127.0.0.1:" + port + "/sections/service/xmlpost/v2/default.aspx");
            m_Gateway = new GatewayStub("http://127.0.0.1:" + port + "/", "user", "secret", Own);
            // A background thread keeps a GetContext call that never returns from holding the test
            // process open.
            new Thread(m_Gateway.Serve) { IsBackground = true }.Start();
            m_Service.ServiceUri = m_Uri;
            m_Service.Username = "user";
            m_Service.Password = "secret";
            m_Service.ThrowExceptions = true;
            m_Service.AuthMethod = WebService.AuthMethodType.Plain;
        }

        public void Dispose()
        {
            m_Gateway.Dispose();
        }

        private MmsMessage Message(string subject, params string[] recipients)
        {
            var message = new MmsMessage { Subject = subject, Smil = "<smil/>" };
            message.Recipients.AddRange(recipients);
            return message;
        }

        [Fact]
        public void SendReturnsOneMessageIdPerRecipient()
        {
            var message = Message("Hello", Own, Other);
            var sent = message.Send(m_Uri, "user", "secret");

            // The stub numbers stored messages from 1, one per recipient, so two recipients give
            // "1" and "2" and the next send gives "3". The returned message has its own Recipients
            // list, so adding to it leaves the original unchanged.
            Assert.Equal(new[] { "1", "2" }, sent.MessageIds);
            sent.Recipients.Add("905550000003");
            Assert.Equal(new[] { Own, Other }, message.Recipients);
            Assert.Null(sent.PacketError);
            Assert.Equal(new[] { "3" }, m_Service.SendMessage(Message("Again", Other)).MessageIds);
        }

        [Fact]
        public void GatewayErrorIsThrownOrCarried()
        {
            // The stub answers a bad password with error code 2. With ThrowExceptions on, that
            // error's description becomes the exception message.
            var refused = Assert.Throws<Exception>(() => Message("Hello", Own).Send("user", "wrong"));
            Assert.Equal("Invalid user name or password", refused.Message);

            // With ThrowExceptions off, failures come back as a PacketError, false or null instead
            // of being thrown. The test expects the parameterless calls to fail authentication as
            // well after the wrong password was used above.
            m_Service.ThrowExceptions = false;
            var returned = Message("Hello", Own).Send();
            Assert.Equal(2, returned.PacketError.Code);
            Assert.Null(returned.MessageIds);
            Assert.False(m_Service.OpenSession());
            Assert.Null(m_Service.GetAccountInfo());
            Assert.Null(m_Service.GetStatus("1"));
        }

        [Fact]
        public void ConcurrentSendsKeepTheirOwnCredentials()
        {
            // 50 sends with a wrong password race 50 sends with the right one. Each right send
            // must get exactly one id and every wrong send must throw, so credentials passed to
            // one Send must not reach another. Interlocked is used because the count is updated on
            // the other thread. Join sits in finally so that thread ends even if an assertion
            // fails.
            var refused = 0;
            var wrong = new Thread(() =>
            {
                for (var i = 0; i < 50; i++)
                {
                    try { Message("Wrong", Own).Send("user", "wrong"); }
                    catch (Exception) { Interlocked.Increment(ref refused); }
                }
            });
            wrong.Start();
            try
            {
                for (var i = 0; i < 50; i++)
                    Assert.Single(Message("Right", Own).Send("user", "secret").MessageIds);
            }
            finally { wrong.Join(); }
            Assert.Equal(50, refused);
        }

        [Fact]
        public void OpenSessionGetsASessionId()
        {
            Assert.True(m_Service.OpenSession("user", "secret"));
            Assert.False(string.IsNullOrEmpty(m_Service.SessionID));

            // The stub checks only that a sessionId is known and ignores the password. Session
            // auth therefore works after the password is set to "wrong". Passing another user's
            // credentials with Session auth is expected to throw.
            m_Service.AuthMethod = WebService.AuthMethodType.Session;
            m_Service.Password = "wrong";
            Assert.Equal("user", m_Service.GetAccountInfo()["userName"]);
            Assert.Single(Message("Hello", Own).Send().MessageIds);
            Assert.Throws<Exception>(() => Message("Hello", Own).Send(WebService.AuthMethodType.Session, "other", "secret"));
        }

        [Fact]
        public void AccountInfoIsRead()
        {
            Message("Hello", Own, Other).Send();

            var info = m_Service.GetAccountInfo();

            Assert.Equal("user", info["userName"]);
            Assert.Equal(Own, info["number"]);
            // The stub counts one stored message per recipient, so one send to two numbers gives
            // "2".
            Assert.Equal("2", info["sentMessages"]);
        }

        [Fact]
        public void StatusTellsDeliveredWaitingAndNotFound()
        {
            var sent = Message("Hello", Own, Other).Send();

            // Only the message to the stub's own number counts as delivered and has an arrival
            // time. The other one waits with an empty date, which parses to a null DeliveredTime,
            // and the unknown id "99" is NotFound. The single-id overload returns one reply
            // directly.
            var replies = m_Service.GetStatus(new[] { sent.MessageIds[0], sent.MessageIds[1], "99" }).GetStatusReplies;

            Assert.Equal(WebService.GetStatusDeliveryStatusType.Delivered, replies[0].Status);
            Assert.True(Math.Abs((DateTime.UtcNow - replies[0].DeliveredTime.Value).TotalMinutes) < 1);
            Assert.Equal(WebService.GetStatusDeliveryStatusType.Waiting, replies[1].Status);
            Assert.Null(replies[1].DeliveredTime);
            Assert.Equal(WebService.GetStatusDeliveryStatusType.NotFound, replies[2].Status);
            Assert.Equal(WebService.GetStatusDeliveryStatusType.Waiting, m_Service.GetStatus(sent.MessageIds[1]).Status);
        }

        [Fact]
        public void InboundMessagesAreReceivedOneByOne()
        {
            // Only messages to the stub's own number enter its inbox, so "Elsewhere" is never
            // read. The compiled body refers to main.smil.
            Message("First", Own).Send(WebService.AuthMethodType.Plain, "user", "secret");
            Message("Elsewhere", Other).Send();
            Message("Second", Own).Send();

            var first = m_Service.GetMessage();
            Assert.Equal("First", first.Subject);
            Assert.Equal(Own, first.To);
            Assert.Equal("Mms", first.Type);
            Assert.Contains("main.smil", first.Content);
            Assert.NotNull(m_Service.MoveNextMessage());
            Assert.Equal("Second", m_Service.GetMessage().Subject);
            m_Service.MoveNextMessage();
            Assert.True(m_Service.GetMessage().IsEmpty);
            // GetMessageReply also parses a date with a 'T' separator. The stub itself writes a
            // space there.
            Assert.Equal(new DateTime(2026, 12, 12, 10, 30, 0), new WebService.GetMessageReply("<packet version=\"1.0\" type=\"ok\"><getMessage><message><id>1</id><from/><to/>" +
                "<date>2026-12-12T10:30:00</date><type/><subject/><content/></message></getMessage></packet>").Date);
        }
    }
}
