/*
 * Entity Framework Core context that exposes symmetric keys, key exchanges, key auditoriums and
 * stored files as queryable sets. It also implements the file storage context interface.
 */
using Microsoft.EntityFrameworkCore;
using FileStorage.Ef.Extensions;
using SymmetricKeys.Domain.Shared.Entities;
using FileStorage.Domain.Entities;

namespace SymmetricKeys.Ef;

public class SymmetricKeysDbContext : DbContext, IFileStorageContext
{
    /// <summary>
    /// Options, including the SQLite provider, are supplied by the factory registration rather than
    /// configured here.
    /// </summary>
    public SymmetricKeysDbContext(DbContextOptions<SymmetricKeysDbContext> options) : base(options) { }

    public DbSet<SymmetricKey> SymmetricKeys { get; set; }
    public DbSet<KeyExchange> KeyExchanges { get; set; }
    public DbSet<KeyAuditorium> KeyAuditoriums { get; set; }
    public DbSet<Files> Files { get; set; }
}
