/*
 * Marks an entity Deleted in the change tracker, so its row is removed on the next SaveChanges.
 */
using Microsoft.EntityFrameworkCore;
using System.Diagnostics.CodeAnalysis;

namespace Shared.Ef.Extensions
{
    public static class DbContextExtensions
    {
        public static void Delete<T>(this DbContext ctx, [NotNull] T item)
        {
            ctx.Entry(item).State = EntityState.Deleted;
        }
    }
}
