// Stand-in for the Azure Mobile Services client (namespace Microsoft.WindowsAzure.MobileServices). The app's
// licence tables live on a server that is not to be had, so the stand-in always refuses: a query returns no
// rows (and a total count of 0), an insert or an update fails. It never grants a licence.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Microsoft.WindowsAzure.MobileServices
{
    public interface ITotalCountProvider
    {
        long TotalCount { get; }
    }

    public interface IMobileServiceTableQuery<T>
    {
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        IMobileServiceTableQuery<T> IncludeTotalCount();
        Task<IEnumerable<T>> ToEnumerableAsync();
        Task<List<T>> ToListAsync();
    }

    public interface IMobileServiceTable<T>
    {
        IMobileServiceTableQuery<T> Take(int count);
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        Task InsertAsync(T instance);
        Task UpdateAsync(T instance);
    }

    public class MobileServiceClient
    {
        private readonly string applicationUrl;

        public MobileServiceClient(string applicationUrl, string applicationKey)
        {
            this.applicationUrl = applicationUrl;
        }

        public IMobileServiceTable<T> GetTable<T>()
        {
            return new Table<T>(this);
        }

        private sealed class Table<T> : IMobileServiceTable<T>
        {
            private readonly MobileServiceClient client;

            public Table(MobileServiceClient client)
            {
                this.client = client;
            }

            public IMobileServiceTableQuery<T> Take(int count)
            {
                return new Query<T>();
            }

            public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
            {
                return new Query<T>();
            }

            public Task InsertAsync(T instance)
            {
                return Task.FromException(Refused());
            }

            public Task UpdateAsync(T instance)
            {
                return Task.FromException(Refused());
            }

            private Exception Refused()
            {
                return new InvalidOperationException("The mobile service at " + client.applicationUrl + " is not available.");
            }
        }

        // The server holds no rows for this app, so every query finds none.
        private sealed class Query<T> : IMobileServiceTableQuery<T>
        {
            public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
            {
                return this;
            }

            public IMobileServiceTableQuery<T> IncludeTotalCount()
            {
                return this;
            }

            public Task<IEnumerable<T>> ToEnumerableAsync()
            {
                return Task.FromResult<IEnumerable<T>>(new Result<T>());
            }

            public Task<List<T>> ToListAsync()
            {
                return Task.FromResult(new List<T>());
            }
        }

        private sealed class Result<T> : List<T>, ITotalCountProvider
        {
            public long TotalCount
            {
                get { return 0; }
            }
        }
    }
}
