/*
 * Declares how callers run work against a database context: each method hands a delegate a
 * context, synchronously, asynchronously, or inside an opened transaction.
 */
using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Repository.Ef
{
    public interface IRepository<T> where T : DbContext
    {
        Task ExecuteAsync(Func<T, Task> action);
        Task<TResult> ExecuteAsync<TResult>(Func<T, Task<TResult>> action);
        Task<TResult> BeginTransaction<TResult>(Func<IDbContextTransaction, T, Task<TResult>> action);
        TRes Execute<TRes>(Func<T, TRes> func);
    }
}
