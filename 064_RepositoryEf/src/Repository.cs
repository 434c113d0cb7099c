/*
 * Runs caller delegates against a short-lived context from the injected factory, one context per
 * call, disposed once the delegate finishes. Each entry point catches SQLite errors with result
 * codes 13 (database or disk full) and 10 (disk I/O error), logs the message and rethrows it as an
 * IOException, so callers see an IOException instead of the provider's exception.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Microsoft.Data.Sqlite;

namespace Repository.Ef
{
    public class Repository<T> : IRepository<T>
    where T : DbContext
    {
        /// <summary>
        /// Produces a new context for every call, and contexts are never shared between calls, so a
        /// delegate must not keep the one it receives.
        /// </summary>
        private readonly IDbContextFactory<T> _factory;

        /// <summary>
        /// Protected, so derived classes can log through it as the error handlers here do.
        /// </summary>
        protected readonly ILogger<Repository<T>> Logger;

        public Repository(
            IDbContextFactory<T> factory,
            ILogger<Repository<T>> logger)
        {
            _factory = factory;
            Logger = logger;
        }

        public async Task ExecuteAsync(Func<T, Task> action)
        {
            try
            {
                // await using disposes the context after the action's task completes, including
                // when it throws.
                await using var ctx = await _factory.CreateDbContextAsync();
                await action(ctx);
            }
            catch (SqliteException se) when (se.SqliteErrorCode == 13 || se.SqliteErrorCode == 10)
            {
                Logger.LogError(se.Message);
                // The SQLite exception's ErrorCode becomes the HResult of the new IOException.
                throw new IOException("Недостаточно места на диске", se.ErrorCode);
            }
        }

        public TRes Execute<TRes>(Func<T, TRes> func)
        {
            try
            {
                using var ctx = _factory.CreateDbContext();
                // The context is disposed on return, so func must materialize its result, because
                // a returned unevaluated query would run against a disposed context.
                var _ = func(ctx);

                return _;
            }
            catch (SqliteException se) when (se.SqliteErrorCode == 13 || se.SqliteErrorCode == 10)
            {
                Logger.LogError(se.Message);
                throw new IOException("Недостаточно места на диске", se.ErrorCode);
            }
        }

        public async Task<TResult> ExecuteAsync<TResult>(Func<T, Task<TResult>> action)
        {
            try
            {
                await using var ctx = await _factory.CreateDbContextAsync();
                var _ = await action(ctx);

                return _;
            }
            catch (SqliteException se) when (se.SqliteErrorCode == 13 || se.SqliteErrorCode == 10)
            {
                Logger.LogError(se.Message);
                throw new IOException("Недостаточно места на диске", se.ErrorCode);
            }
        }

        public async Task<TResult> BeginTransaction<TResult>(Func<IDbContextTransaction, T, Task<TResult>> action)
        {
            try
            {
                await using var ctx = await _factory.CreateDbContextAsync();
                // The transaction is neither committed nor disposed here, so the action must
                // commit it before returning, because the context is disposed right after.
                var tran = await ctx.Database.BeginTransactionAsync();

                var result = await action.Invoke(tran, ctx);
                return result;
            }
            catch (SqliteException se) when (se.SqliteErrorCode == 13 || se.SqliteErrorCode == 10) 
            {
                Logger.LogError(se.Message);
                throw new IOException("Недостаточно места на диске", se.ErrorCode);
            }
        }

        /// <summary>
        /// This method is not on IRepository, so it is reachable only through the concrete or a
        /// derived type.
        /// </summary>
        public async Task CommitAsync(IDbContextTransaction tran)
        {
            await tran.CommitAsync();
        }

        public async Task RollbackAsync(IDbContextTransaction tran)
        {
            await tran.RollbackAsync();
        }
    }
}
