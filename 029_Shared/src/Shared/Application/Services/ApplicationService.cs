/*
 * Gives derived services a fresh database context for each call. ExecuteAsync creates the context
 * from the injected factory, passes it to the delegate and disposes it in finally, so disposal
 * happens even when the delegate throws.
 */
using Microsoft.EntityFrameworkCore;

namespace Shared.Application.Services;

public abstract class ApplicationService<T>  where T : DbContext
{
    private readonly IDbContextFactory<T> _dbContextFactory;

    protected ApplicationService(IDbContextFactory<T> dbContextFactory)
    {
        _dbContextFactory = dbContextFactory;
    }
    protected virtual async Task ExecuteAsync(Func<T, Task> action)
    {
        var ctx = await _dbContextFactory.CreateDbContextAsync();
        try
        {
            await action(ctx);
        }
        finally
        {
            if (ctx != null)
                await ctx.DisposeAsync();
        }
    }

    protected virtual async Task<TResult> ExecuteAsync<TResult>(Func<T, Task<TResult>> action)
    {
        var ctx = await _dbContextFactory.CreateDbContextAsync();
        try
        {
            // The result is awaited inside try, so disposal waits for the delegate to finish.
            return await action(ctx);
        }
        finally
        {
            if (ctx != null)
                await ctx.DisposeAsync();
        }
    }
}
