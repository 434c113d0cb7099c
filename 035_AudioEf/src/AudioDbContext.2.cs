/*
 * Exposes stored Playback records through an Entity Framework Core context whose provider and
 * connection come from the options passed in.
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
