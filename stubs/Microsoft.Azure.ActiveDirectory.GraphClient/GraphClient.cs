// Stands in for the Azure AD Graph client library (Microsoft.Azure.ActiveDirectory.GraphClient), which
// no package registry serves; the cloud directory it talks to can't be had here. It holds only the
// members the directory synchronisation (parts 082 and 083) calls. The client keeps the service root
// and the access-token getter it is given; every request to the directory (a query, a fetch, a
// member list, a photo download) fails with GraphServiceUnavailableException, as a directory that
// can't be reached does, so the synchronisation reports it the way it reports any failed filter.
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Azure.ActiveDirectory.GraphClient.Extensions;

namespace Microsoft.Azure.ActiveDirectory.GraphClient
{
    /// <summary>
    /// Raised by every request of this stand-in: the Graph service is not reachable from here.
    /// </summary>
    public class GraphServiceUnavailableException : InvalidOperationException
    {
        public GraphServiceUnavailableException(Uri serviceRoot)
            : base("The Azure AD Graph service at " + serviceRoot + " can't be reached.")
        {
        }
    }

    public interface IDirectoryObject
    {
        string ObjectId { get; }
        string ObjectType { get; }
    }

    public interface ITenantDetail : IDirectoryObject
    {
        string DisplayName { get; }
    }

    public interface IUser : IDirectoryObject
    {
        bool? AccountEnabled { get; }
        string GivenName { get; }
        string Surname { get; }
        string Mail { get; }
        string MailNickname { get; }
        IList<string> OtherMails { get; }
        string OnPremisesSecurityIdentifier { get; }
        string UserPrincipalName { get; }
        IStreamFetcher ThumbnailPhoto { get; }
    }

    public interface IGroup : IDirectoryObject
    {
        string DisplayName { get; }
        string OnPremisesSecurityIdentifier { get; }
    }

    public interface IGroupFetcher
    {
        IReadOnlyQueryableSet<IDirectoryObject> Members { get; }
        Task<IGroup> ExecuteAsync();
    }

    public interface IGroupCollection : IReadOnlyQueryableSet<IGroup>
    {
        IGroupFetcher GetByObjectId(string objectId);
    }

    /// <summary>
    /// The client of one tenant's directory.
    /// </summary>
    public class ActiveDirectoryClient
    {
        private readonly Uri serviceRoot;
        private readonly Func<Task<string>> accessTokenGetter;

        public ActiveDirectoryClient(Uri serviceRoot, Func<Task<string>> accessTokenGetter, IEnumerable<Type> extensionTypes = null)
        {
            if (serviceRoot == null)
                throw new ArgumentNullException("serviceRoot");
            if (accessTokenGetter == null)
                throw new ArgumentNullException("accessTokenGetter");

            this.serviceRoot = serviceRoot;
            this.accessTokenGetter = accessTokenGetter;
        }

        public Uri ServiceRoot { get { return serviceRoot; } }

        public IReadOnlyQueryableSet<ITenantDetail> TenantDetails
        {
            get { return new UnreachableSet<ITenantDetail>(serviceRoot); }
        }

        public IGroupCollection Groups
        {
            get { return new UnreachableGroupSet(serviceRoot); }
        }

        public IReadOnlyQueryableSet<IUser> Users
        {
            get { return new UnreachableSet<IUser>(serviceRoot); }
        }

        private class UnreachableSet<T> : IReadOnlyQueryableSet<T>
        {
            protected readonly Uri serviceRoot;

            internal UnreachableSet(Uri serviceRoot)
            {
                this.serviceRoot = serviceRoot;
            }

            public DataServiceQuery Query
            {
                get { throw new GraphServiceUnavailableException(serviceRoot); }
            }

            public IReadOnlyQueryableSet<T> Where(Expression<Func<T, bool>> predicate)
            {
                return this;
            }

            public Task<IPagedCollection<T>> ExecuteAsync()
            {
                var source = new TaskCompletionSource<IPagedCollection<T>>();
                source.SetException(new GraphServiceUnavailableException(serviceRoot));
                return source.Task;
            }
        }

        private class UnreachableGroupSet : UnreachableSet<IGroup>, IGroupCollection
        {
            internal UnreachableGroupSet(Uri serviceRoot)
                : base(serviceRoot)
            {
            }

            public IGroupFetcher GetByObjectId(string objectId)
            {
                return new UnreachableGroupFetcher(serviceRoot);
            }
        }

        private class UnreachableGroupFetcher : IGroupFetcher
        {
            private readonly Uri serviceRoot;

            internal UnreachableGroupFetcher(Uri serviceRoot)
            {
                this.serviceRoot = serviceRoot;
            }

            public IReadOnlyQueryableSet<IDirectoryObject> Members
            {
                get { return new UnreachableSet<IDirectoryObject>(serviceRoot); }
            }

            public Task<IGroup> ExecuteAsync()
            {
                var source = new TaskCompletionSource<IGroup>();
                source.SetException(new GraphServiceUnavailableException(serviceRoot));
                return source.Task;
            }
        }
    }
}

namespace Microsoft.Azure.ActiveDirectory.GraphClient.Extensions
{
    public interface IReadOnlyQueryableSetBase
    {
        DataServiceQuery Query { get; }
    }

    public interface IReadOnlyQueryableSet<T> : IReadOnlyQueryableSetBase
    {
        IReadOnlyQueryableSet<T> Where(Expression<Func<T, bool>> predicate);
        Task<IPagedCollection<T>> ExecuteAsync();
    }

    public interface IPagedCollection<T>
    {
        IReadOnlyList<T> CurrentPage { get; }
        bool MorePagesAvailable { get; }
        Task<IPagedCollection<T>> GetNextPageAsync();
    }

    public interface IStreamFetcher
    {
        Task<DataServiceStreamResponse> DownloadAsync();
    }
}
