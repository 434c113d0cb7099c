/*
 * Checks how database connection strings are built from configured folders, and how the generic
 * repository writes, deletes and maps SQLite failures. It uses a throwaway folder under the user's
 * application data directory, which Dispose removes.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging.Abstractions;
using Repository.Ef;
using Shared.Ef.Ege.Services;
using Shared.Ef.Extensions;

namespace Tests.Shared;

public class SqliteDbTests : IDisposable
{
    // configured paths are written with "/" and may start at %appdata%
    private readonly string _name = "exam-tests-" + Guid.NewGuid().ToString("N");
    /// <summary>
    /// Each test instance gets its own Guid-named folder, so tests running in parallel never share
    /// database files.
    /// </summary>
    private string _dir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _name);

    public void Dispose()
    {
        // Pooled SQLite connections keep database files open, so the pools are cleared before the
        // folder is deleted.
        SqliteConnection.ClearAllPools();
        if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
    }

    [Fact]
    public void BuildConnectionString_MakesTheFolderAndVersionsTheFileName()
    {
        // The call itself expands the %APPDATA% prefix and creates the db folder. The entry
        // assembly's major and minor version go into the file name, so with version 1.2 app.db
        // becomes app_1.2.db.
        var cs = new SqliteConnectionStringBuilder(DbNameExtensions.BuildConnectionString("%APPDATA%/" + _name + "/db", "app.db", "secret"));

        Assert.True(Directory.Exists(Path.Combine(_dir, "db")));
        var version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
        Assert.Equal(Path.Combine(_dir, "db", $"app_{version.Major}.{version.Minor}.db"), cs.DataSource);
        Assert.Equal("secret", cs.Password);
        Assert.Equal(SqliteOpenMode.ReadWriteCreate, cs.Mode);
        // an absolute path keeps its root
        var absolute = new SqliteConnectionStringBuilder(DbNameExtensions.BuildConnectionString(_dir + "/abs", "app.db", "secret"));
        Assert.Equal(Path.Combine(_dir, "abs", $"app_{version.Major}.{version.Minor}.db"), absolute.DataSource);
    }

    [Fact]
    public async Task Repository_WritesAndDeletesThroughTheFactory_AndFullDiskBecomesIOException()
    {
        // as the areas configure their contexts: AppDbPath.BuildConnectionString(AppDb, IDbSettings.GetPass())
        var cs = ("%appdata%/" + _name).BuildConnectionString("repo.db", new DbSettings().GetPass());
        var options = new DbContextOptionsBuilder<NoteContext>().UseSqlite(cs).Options;
        await using (var ctx = new NoteContext(options)) await ctx.Database.EnsureCreatedAsync();
        // The pooled factory gives each Execute call its own context, so the delete below works on
        // a new Note that carries only its key.
        var repo = new Repository<NoteContext>(new PooledDbContextFactory<NoteContext>(options), NullLogger<Repository<NoteContext>>.Instance);

        await repo.ExecuteAsync(async ctx => { ctx.Notes.Add(new Note { Id = 1, Text = "a" }); await ctx.SaveChangesAsync(); });
        await repo.ExecuteAsync(async ctx => { ctx.Delete(new Note { Id = 1 }); await ctx.SaveChangesAsync(); });
        Assert.Equal(0, repo.Execute(ctx => ctx.Notes.Count()));

        // SQLite result code 13 (SQLITE_FULL) becomes an IOException with a fixed message, while
        // code 5 (SQLITE_BUSY) reaches the caller unchanged.
        var full = await Assert.ThrowsAsync<IOException>(() => repo.ExecuteAsync(_ => throw new SqliteException("full", 13)));
        Assert.Equal("Недостаточно места на диске", full.Message);
        await Assert.ThrowsAsync<SqliteException>(() => repo.ExecuteAsync(_ => throw new SqliteException("busy", 5)));

        // the file is encrypted: without the password it does not open
        SqliteConnection.ClearAllPools();
        var noPass = new SqliteConnectionStringBuilder(cs) { Password = "" }.ToString();
        await using var plain = new SqliteConnection(noPass);
        // Opening the file without the password still succeeds, so the failure is expected only
        // when the first table is read.
        await plain.OpenAsync();
        Assert.Throws<SqliteException>(() => { using var cmd = plain.CreateCommand(); cmd.CommandText = "select count(*) from Notes"; cmd.ExecuteScalar(); });
    }

    /// <summary>
    /// A minimal entity and context that the repository test creates in its own database file.
    /// </summary>
    public class Note
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }

    public class NoteContext(DbContextOptions<NoteContext> options) : DbContext(options)
    {
        public DbSet<Note> Notes { get; set; }
    }
}
