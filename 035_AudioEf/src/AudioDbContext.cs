/*
 * EF Core context exposing Playback records; its database provider arrives through injected
 * options.
 */
using Audio.Domain.Shared.Entities;
using Microsoft.EntityFrameworkCore;

namespace Audio.Ef;

public class AudioDbContext : DbContext
{
    public AudioDbContext(DbContextOptions<AudioDbContext> options) : base(options)
    {
    }

    public DbSet<Playback> Playbacks { get; set; }
}
