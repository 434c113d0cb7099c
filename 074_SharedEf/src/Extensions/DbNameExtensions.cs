/*
 * Builds a SQLite connection string from a folder path, a file name and a password. The path is
 * made native and created if missing, and the file name gets the entry assembly's major.minor
 * version, so each app version opens its own file.
 */
using Microsoft.Data.Sqlite;
using System;
using System.IO;

namespace Shared.Ef.Extensions
{
public static class DbNameExtensions
{
    public static string BuildConnectionString(this string dbPath, string dbName, string pass)
    {
        // Lets configured paths use "/" on any platform by replacing it with the native
        // separator.
        dbPath = dbPath.Replace('/', Path.DirectorySeparatorChar);
        // %appdata% is matched in any letter case and replaced with the ApplicationData special
        // folder.
        dbPath = dbPath.Replace("%appdata%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            StringComparison.InvariantCultureIgnoreCase);

        if (!Directory.Exists(dbPath))
        {
            Directory.CreateDirectory(dbPath);
        }

        dbName = dbName.AddVersionToDbName();
        var dbLongPath = Path.Combine(dbPath, dbName);

        var connectionStringBuilder = new SqliteConnectionStringBuilder()
        {
            DataSource = dbLongPath,
            Mode = SqliteOpenMode.ReadWriteCreate,
            Password = pass
        };

        return connectionStringBuilder.ToString();
    }

    public static string AddVersionToDbName(this string dbName)
    {
        Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
        string appendVersion = $"_{version.Major}.{version.Minor}";
        // For example, "data.db" at version 2.3 becomes "data_2.3.db", because the suffix goes
        // before the extension.
        return Path.GetFileNameWithoutExtension(dbName) + appendVersion + Path.GetExtension(dbName);
    }    
}
}
