/*
 * Each test uses a queue from NewQueueName: the prefix plus a GUID in its 32-digit form, so no two
 * tests or runs share a queue. The facts expect MsmqTest to succeed. They also expect an event and
 * its named parameters written by WriteMsg to come back from ReadParsedMsg as the event and a
 * dictionary. A repeated parameter name must make ReadParsedMsg return false with an empty event
 * and no parameters.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Telvovio.WsDms.Common.Tests
{
    public class MessagingTests
    {
        private static string NewQueueName()
        {
            return "WsdmsTest" + Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void MsmqTestRoundTrips()
        {
            Assert.True(GMessaging.MsmqTest());
        }

        [Fact]
        public void WrittenEventIsReadBackParsed()
        {
            string q = NewQueueName();
            GMessaging.WriteMsg(q, "DOCSAVED", new GMessageParam("file", "a.pdf"), new GMessageParam("user", "anna"));

            string ev;
            Dictionary<string, string> prms;
            Assert.True(GMessaging.ReadParsedMsg(q, true, out ev, out prms));
            Assert.Equal("DOCSAVED", ev);
            Assert.Equal(new Dictionary<string, string> { { "file", "a.pdf" }, { "user", "anna" } }, prms);
        }

        [Fact]
        public void MissingQueueReadsNullWithoutCreating()
        {
            // Nothing was ever written to a new queue name, and with false as the second argument
            // the read is expected to give null.
            Assert.Null(GMessaging.ReadMsg(NewQueueName(), false));
        }

        [Fact]
        public void RepeatedParameterNameGivesFalseAndEmptyOutputs()
        {
            string q = NewQueueName();
            GMessaging.WriteMsg(q, "DOCSAVED", new GMessageParam("file", "a.pdf"), new GMessageParam("file", "b.pdf"));

            string ev;
            Dictionary<string, string> prms;
            Assert.False(GMessaging.ReadParsedMsg(q, true, out ev, out prms));
            Assert.Equal("", ev);
            Assert.Empty(prms);
        }
    }
}
