// Stand-in for the Microsoft Graph client (Microsoft.Graph 1.x-4.x request-builder API) that part
// 017's mail listener calls: NuGet serves Microsoft.Graph 4.54 and later but not the
// Microsoft.Graph.Core 1.x/2.x it is built on. It sends the Graph REST requests the listener
// builds (mail folders, messages, attachments, $value, move, delete) over HTTP to BaseUrl, with
// the bearer token of the authentication provider, and reads the JSON answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public interface IHttpProvider
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
    }

    public sealed class HttpProvider : IHttpProvider
    {
        static readonly HttpClient Client = new HttpClient();

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            return Client.SendAsync(request);
        }
    }

    /// <summary>
    /// Carries only a message built from the status code and the raw response body; the Graph SDK's
    /// ServiceException also holds the parsed error object and the status code.
    /// </summary>
    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message) { }
    }

    /// <summary>
    /// Empty here, so an option passed in carries nothing; the Graph SDK's Option has a Name and a
    /// Value, and HeaderOption and QueryOption derive from it.
    /// </summary>
    public class Option
    {
    }

    public sealed class GraphServiceClient
    {
        public GraphServiceClient(IAuthenticationProvider authenticationProvider, IHttpProvider httpProvider = null)
        {
            AuthenticationProvider = authenticationProvider;
            HttpProvider = httpProvider ?? new HttpProvider();
            BaseUrl = "https://graph.microsoft.com/v1.0";
        }

        public string BaseUrl { get; set; }

        public IAuthenticationProvider AuthenticationProvider { get; private set; }

        public IHttpProvider HttpProvider { get; private set; }

        public IGraphServiceUsersCollectionRequestBuilder Users
        {
            get { return new GraphServiceUsersCollectionRequestBuilder(this); }
        }

        /// <summary>Sends the request with the provider's token; throws <see cref="ServiceException"/> on an error status.</summary>
        internal async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            await AuthenticationProvider.AuthenticateRequestAsync(request).ConfigureAwait(false);
            HttpResponseMessage response = await HttpProvider.SendAsync(request).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                string body = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new ServiceException("Code: " + (int)response.StatusCode + " " + body);
            }
            return response;
        }

        internal async Task<IDictionary<string, object>> SendJsonAsync(HttpRequestMessage request)
        {
            HttpResponseMessage response = await SendAsync(request).ConfigureAwait(false);
            string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return string.IsNullOrWhiteSpace(text) ? null : (IDictionary<string, object>)new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.DeserializeObject(text);
        }
    }

    public interface IGraphServiceUsersCollectionRequestBuilder
    {
        IUserRequestBuilder this[string id] { get; }
    }

    sealed class GraphServiceUsersCollectionRequestBuilder : IGraphServiceUsersCollectionRequestBuilder
    {
        readonly GraphServiceClient client;

        internal GraphServiceUsersCollectionRequestBuilder(GraphServiceClient client)
        {
            this.client = client;
        }

        public IUserRequestBuilder this[string id]
        {
            get { return new UserRequestBuilder(client, client.BaseUrl.TrimEnd('/') + "/users/" + Uri.EscapeDataString(id)); }
        }
    }

    public interface IUserRequestBuilder
    {
        IUserMailFoldersCollectionRequestBuilder MailFolders { get; }

        IUserMessagesCollectionRequestBuilder Messages { get; }
    }

    sealed class UserRequestBuilder : IUserRequestBuilder
    {
        readonly GraphServiceClient client;
        readonly string url;

        internal UserRequestBuilder(GraphServiceClient client, string url)
        {
            this.client = client;
            this.url = url;
        }

        public IUserMailFoldersCollectionRequestBuilder MailFolders
        {
            get { return new MailFoldersCollectionRequestBuilder(client, url + "/mailFolders"); }
        }

        public IUserMessagesCollectionRequestBuilder Messages
        {
            get { return new UserMessagesCollectionRequestBuilder(client, url + "/messages"); }
        }
    }

    public interface IUserMailFoldersCollectionRequestBuilder
    {
        IMailFolderRequestBuilder this[string id] { get; }

        IMailFoldersCollectionRequest Request();
    }

    public interface IMailFolderChildFoldersCollectionRequestBuilder
    {
        IMailFoldersCollectionRequest Request();
    }

    sealed class MailFoldersCollectionRequestBuilder : IUserMailFoldersCollectionRequestBuilder, IMailFolderChildFoldersCollectionRequestBuilder
    {
        readonly GraphServiceClient client;
        readonly string url;

        internal MailFoldersCollectionRequestBuilder(GraphServiceClient client, string url)
        {
            this.client = client;
            this.url = url;
        }

        public IMailFolderRequestBuilder this[string id]
        {
            get { return new MailFolderRequestBuilder(client, url + "/" + Uri.EscapeDataString(id)); }
        }

        public IMailFoldersCollectionRequest Request()
        {
            return new MailFoldersCollectionRequest(client, url);
        }
    }

    public interface IMailFolderRequestBuilder
    {
        IMailFolderChildFoldersCollectionRequestBuilder ChildFolders { get; }

        IMailFolderMessagesCollectionRequestBuilder Messages { get; }
    }

    sealed class MailFolderRequestBuilder : IMailFolderRequestBuilder
    {
        readonly GraphServiceClient client;
        readonly string url;

        internal MailFolderRequestBuilder(GraphServiceClient client, string url)
        {
            this.client = client;
            this.url = url;
        }

        public IMailFolderChildFoldersCollectionRequestBuilder ChildFolders
        {
            get { return new MailFoldersCollectionRequestBuilder(client, url + "/childFolders"); }
        }

        public IMailFolderMessagesCollectionRequestBuilder Messages
        {
            get { return new MailFolderMessagesCollectionRequestBuilder(client, url + "/messages"); }
        }
    }

    /// <summary>A request's URL with its OData query options.</summary>
    public abstract class BaseRequest
    {
        readonly List<KeyValuePair<string, string>> query = new List<KeyValuePair<string, string>>();

        internal BaseRequest(GraphServiceClient client, string url)
        {
            Client = client;
            RequestUrl = url;
        }

        internal GraphServiceClient Client { get; private set; }

        public string RequestUrl { get; private set; }

        internal void Add(string name, string value)
        {
            query.RemoveAll(q => q.Key == name);
            query.Add(new KeyValuePair<string, string>(name, value));
        }

        public HttpRequestMessage GetHttpRequestMessage()
        {
            return new HttpRequestMessage(HttpMethod.Get, Url());
        }

        internal string Url()
        {
            if (query.Count == 0)
                return RequestUrl;
            return RequestUrl + (RequestUrl.Contains("?") ? "&" : "?") + string.Join("&", query.Select(q => q.Key + "=" + Uri.EscapeDataString(q.Value)));
        }
    }

    public interface IMailFoldersCollectionRequest
    {
        IMailFoldersCollectionRequest Select(string value);

        IMailFoldersCollectionRequest Filter(string value);

        Task<ICollectionPage<MailFolder>> GetAsync();
    }

    sealed class MailFoldersCollectionRequest : BaseRequest, IMailFoldersCollectionRequest
    {
        internal MailFoldersCollectionRequest(GraphServiceClient client, string url) : base(client, url) { }

        public IMailFoldersCollectionRequest Select(string value) { Add("$select", value); return this; }

        public IMailFoldersCollectionRequest Filter(string value) { Add("$filter", value); return this; }

        public async Task<ICollectionPage<MailFolder>> GetAsync()
        {
            IDictionary<string, object> json = await Client.SendJsonAsync(GetHttpRequestMessage()).ConfigureAwait(false);
            var page = new CollectionPage<MailFolder>();
            page.AddRange(Entity.Array(json, "value").Select(MailFolder.FromJson));
            return page;
        }
    }

    public interface IMailFolderMessagesCollectionRequestBuilder
    {
        IMailFolderMessagesCollectionRequest Request();
    }

    sealed class MailFolderMessagesCollectionRequestBuilder : IMailFolderMessagesCollectionRequestBuilder
    {
        readonly GraphServiceClient client;
        readonly string url;

        internal MailFolderMessagesCollectionRequestBuilder(GraphServiceClient client, string url)
        {
            this.client = client;
            this.url = url;
        }

        public IMailFolderMessagesCollectionRequest Request()
        {
            return new MailFolderMessagesCollectionRequest(client, url);
        }
    }

    public interface IMailFolderMessagesCollectionRequest
    {
        IMailFolderMessagesCollectionRequest Select(string value);

        Task<IMailFolderMessagesCollectionPage> GetAsync();
    }

    public interface IMailFolderMessagesCollectionPage : ICollectionPage<Message>
    {
        /// <summary>The request of the next page (the answer's @odata.nextLink), or null on the last page.</summary>
        IMailFolderMessagesCollectionRequest NextPageRequest { get; }
    }

    sealed class MailFolderMessagesCollectionPage : CollectionPage<Message>, IMailFolderMessagesCollectionPage
    {
        public IMailFolderMessagesCollectionRequest NextPageRequest { get; internal set; }
    }

    sealed class MailFolderMessagesCollectionRequest : BaseRequest, IMailFolderMessagesCollectionRequest
    {
        internal MailFolderMessagesCollectionRequest(GraphServiceClient client, string url) : base(client, url) { }

        public IMailFolderMessagesCollectionRequest Select(string value) { Add("$select", value); return this; }

        public async Task<IMailFolderMessagesCollectionPage> GetAsync()
        {
            IDictionary<string, object> json = await Client.SendJsonAsync(GetHttpRequestMessage()).ConfigureAwait(false);
            var page = new MailFolderMessagesCollectionPage();
            page.AddRange(Entity.Array(json, "value").Select(Message.FromJson));
            string next = Entity.Text(json, "@odata.nextLink");
            page.NextPageRequest = next == null ? null : new MailFolderMessagesCollectionRequest(Client, next);
            return page;
        }
    }

    public interface IUserMessagesCollectionRequestBuilder
    {
        IMessageRequestBuilder this[string id] { get; }
    }

    sealed class UserMessagesCollectionRequestBuilder : IUserMessagesCollectionRequestBuilder
    {
        readonly GraphServiceClient client;
        readonly string url;

        internal UserMessagesCollectionRequestBuilder(GraphServiceClient client, string url)
        {
            this.client = client;
            this.url = url;
        }

        public IMessageRequestBuilder this[string id]
        {
            get { return new MessageRequestBuilder(client, url + "/" + Uri.EscapeDataString(id)); }
        }
    }

    public interface IMessageRequestBuilder
    {
        IMessageRequest Request();

        IMessageMoveRequestBuilder Move(string destinationId);
    }

    sealed class MessageRequestBuilder : IMessageRequestBuilder
    {
        readonly GraphServiceClient client;
        readonly string url;

        internal MessageRequestBuilder(GraphServiceClient client, string url)
        {
            this.client = client;
            this.url = url;
        }

        public IMessageRequest Request()
        {
            return new MessageRequest(client, url);
        }

        public IMessageMoveRequestBuilder Move(string destinationId)
        {
            return new MessageMoveRequestBuilder(client, url + "/move", destinationId);
        }
    }

    public interface IMessageRequest
    {
        IMessageRequest Select(Expression<Func<Message, object>> selectExpression);

        IMessageRequest Select(string value);

        IMessageRequest Expand(string value);

        Task<Message> GetAsync();

        Task DeleteAsync();

        HttpRequestMessage GetHttpRequestMessage();
    }

    sealed class MessageRequest : BaseRequest, IMessageRequest
    {
        internal MessageRequest(GraphServiceClient client, string url) : base(client, url) { }

        /// <summary>Selects the properties the anonymous type of the expression names, in Graph's camel case.</summary>
        public IMessageRequest Select(Expression<Func<Message, object>> selectExpression)
        {
            var members = selectExpression.Body is NewExpression
                ? ((NewExpression)selectExpression.Body).Members.Select(m => m.Name)
                : new[] { ((MemberExpression)selectExpression.Body).Member.Name };
            return Select(string.Join(",", members.Select(n => char.ToLowerInvariant(n[0]) + n.Substring(1))));
        }

        public IMessageRequest Select(string value) { Add("$select", value); return this; }

        public IMessageRequest Expand(string value) { Add("$expand", value); return this; }

        public async Task<Message> GetAsync()
        {
            return Message.FromJson(await Client.SendJsonAsync(GetHttpRequestMessage()).ConfigureAwait(false));
        }

        public Task DeleteAsync()
        {
            return Client.SendAsync(new HttpRequestMessage(HttpMethod.Delete, Url()));
        }
    }

    public interface IMessageMoveRequestBuilder
    {
        IMessageMoveRequest Request(IEnumerable<Option> options = null);
    }

    public interface IMessageMoveRequest
    {
        Task<Message> PostAsync();
    }

    sealed class MessageMoveRequestBuilder : IMessageMoveRequestBuilder, IMessageMoveRequest
    {
        readonly GraphServiceClient client;
        readonly string url;
        readonly string destinationId;

        internal MessageMoveRequestBuilder(GraphServiceClient client, string url, string destinationId)
        {
            this.client = client;
            this.url = url;
            this.destinationId = destinationId;
        }

        /// <summary>
        /// The options are ignored and the builder itself is returned. The Graph SDK's builder
        /// instead passes them to the move request it creates, as headers or query parameters.
        /// </summary>
        public IMessageMoveRequest Request(IEnumerable<Option> options = null)
        {
            return this;
        }

        public async Task<Message> PostAsync()
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(new JavaScriptSerializer().Serialize(new Dictionary<string, object> { { "destinationId", destinationId } }), System.Text.Encoding.UTF8, "application/json")
            };
            return Message.FromJson(await client.SendJsonAsync(request).ConfigureAwait(false));
        }
    }
}
