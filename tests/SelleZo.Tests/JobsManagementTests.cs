/*
 * Checks that the job management client inspector stamps an outgoing request with an access token
 * for the impersonated user, and that the service inspector accepts that token only when both
 * sides share the same key. Both inspectors are non-public nested types, so they are built by
 * reflection with the key as their only constructor argument. A request is signed on the client
 * side and then handed to the dispatch side as a received message.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using SelleZo.Sequence.Jobs.Management;
using SelleZo.Sequence.Security;
using Xunit;

namespace SelleZo.Tests
{
    public class JobsManagementTests
    {
        /// <summary>
        /// The user whose identity goes into the token; its id 42 is what the first test looks for
        /// in the header.
        /// </summary>
        static readonly TestUser Ann = new TestUser { UserId = 42, UserName = "ann", DisplayName = "Ann", FirstName = "Ann" };

        /// <summary>
        /// Key shared by both inspectors; one test changes a single byte of a copy to make a key
        /// the service does not share.
        /// </summary>
        static readonly byte[] Key = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };

        // The inspectors are the private halves that the endpoint behaviour and the service behaviour
        // insert into WCF's client and dispatch runtimes.
        static T Inspector<T>(string outer, string name, byte[] key)
        {
            // Resolves the outer type by name in the assembly holding JobData, then its non-public
            // nested type; an unknown outer name makes GetType return null and this line throw.
            var type = typeof(JobData).Assembly.GetType("SelleZo.Sequence.Jobs.Management." + outer).GetNestedType(name, BindingFlags.NonPublic);
            // NonPublic is included so a non-public constructor is found; the key is the sole
            // argument.
            return (T)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { key }, null);
        }

        static Message SignedRequest(byte[] key)
        {
            var request = Message.CreateMessage(MessageVersion.Soap11, "GetJobs");
            var user = new AuthenticatedUser(Ann, Ann, null);
            // The inspector runs inside the impersonation scope, so the impersonated user is the
            // current one when the token is built.
            using (SecurityManager.Impersonate(user))
            {
                Inspector<IClientMessageInspector>("JobManagementEndPointBehavior", "JobManagementEndPointInspector", key)
                    .BeforeSendRequest(ref request, null);
            }
            return request;
        }

        static void Receive(Message request)
        {
            // The receiving side always uses Key, so a request signed with any other key counts as
            // foreign.
            Inspector<IDispatchMessageInspector>("JobManagementServiceBehaviorAttribute", "JobManagementMessageInspector", Key).AfterReceiveRequest(ref request, null, null);
        }

        [Fact]
        public void ServiceAcceptsTheTokenItsClientSigned()
        {
            var request = SignedRequest(Key);
            // The token text carries the impersonated user's id as userId=42.
            Assert.Contains("userId=42", request.Headers.GetHeader<string>("JobAccessToken", "http://schemas.sellezo.com/sequence/jobs/2014/12"));
            // The test passes when AfterReceiveRequest throws nothing.
            Receive(request);
        }

        [Fact]
        public void ServiceRefusesAMissingOrForeignToken()
        {
            // A bare message with no token header is refused with a FaultException.
            Assert.Throws<FaultException>(() => Receive(Message.CreateMessage(MessageVersion.Soap11, "GetJobs")));
            var foreign = (byte[])Key.Clone();
            // One changed byte is enough for the token to be refused.
            foreign[0] = 99;
            Assert.Throws<FaultException>(() => Receive(SignedRequest(foreign)));
        }
    }
}
