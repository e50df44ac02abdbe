// Stand-in for the Rebex Exchange Web Services client (Rebex.Net.Ews) that part 015's EWS listener
// calls; no registry serves the library and no Exchange server can be had. It holds the members
// the listener calls; connecting reports that no EWS endpoint is reachable from here, so an EWS
// listener job fails with that error instead of reading a mailbox.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rebex.Mail;

namespace Rebex.Net
{
    public enum EwsAuthentication
    {
        Auto
    }

    public enum EwsItemFields
    {
        Id
    }

    public sealed class EwsFolderId
    {
        public static readonly EwsFolderId Root = new EwsFolderId("root");

        readonly string id;

        EwsFolderId(string id)
        {
            this.id = id;
        }

        public static explicit operator string(EwsFolderId folderId) { return folderId == null ? null : folderId.id; }

        public static explicit operator EwsFolderId(string id) { return id == null ? null : new EwsFolderId(id); }

        public override string ToString() { return id; }
    }

    public sealed class EwsItemId
    {
        readonly string id;

        EwsItemId(string id)
        {
            this.id = id;
        }

        public static explicit operator string(EwsItemId itemId) { return itemId == null ? null : itemId.id; }

        public static explicit operator EwsItemId(string id) { return id == null ? null : new EwsItemId(id); }

        public override string ToString() { return id; }
    }

    public sealed class EwsFolderInfo
    {
        public EwsFolderId Id { get; private set; }
    }

    public sealed class EwsMessageInfo
    {
        public EwsItemId Id { get; private set; }
    }

    public sealed class EwsMessageCollection : IEnumerable<EwsMessageInfo>
    {
        readonly List<EwsMessageInfo> items = new List<EwsMessageInfo>();

        public int Count { get { return items.Count; } }

        public IEnumerator<EwsMessageInfo> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class Ews : IDisposable
    {
        /// <summary>
        /// Always false in this stub, since no connection is ever made.
        /// </summary>
        public bool IsConnected
        {
            get { return false; }
        }

        public Task ConnectAsync(string serverName, int serverPort, Enum security)
        {
            return Task.Run(() => { throw Unavailable(serverName); });
        }

        public void Connect(string serverName, int serverPort, Enum security) { throw Unavailable(serverName); }

        /// <summary>
        /// Unlike the Rebex methods, which hand back a task, LoginAsync and the other calls below
        /// throw as soon as they are called, while ConnectAsync above returns a task that faults;
        /// DisconnectAsync, Disconnect and Dispose do nothing.
        /// </summary>
        public Task LoginAsync(string userName, string password, EwsAuthentication method) { throw Unavailable(null); }

        public EwsFolderInfo FindFolder(EwsFolderId parentId, string folderName) { throw Unavailable(null); }

        public Task<EwsMessageCollection> GetMessageListAsync(EwsFolderId folderId, EwsItemFields fields) { throw Unavailable(null); }

        public Task<MailMessage> GetMailMessageAsync(EwsItemId id) { throw Unavailable(null); }

        public Task MoveItemAsync(EwsItemId id, EwsFolderId targetFolderId) { throw Unavailable(null); }

        public Task DeleteItemAsync(EwsItemId id) { throw Unavailable(null); }

        public Task DisconnectAsync() { return Task.FromResult<object>(null); }

        public void Disconnect() { }

        public void Dispose() { }

        static Exception Unavailable(string serverName)
        {
            return new NotSupportedException("No Exchange Web Services endpoint can be reached from here" + (serverName == null ? "." : " (" + serverName + ")."));
        }
    }
}
