using Shared.Ef.Services;

namespace Shared.Ef.Ege.Services;

/// <summary>
/// The password of the one database file that every program of this version shares.
/// </summary>
public class DbSettings : IDbSettings
{
    public string GetPass() => "ege-ppe-db";
}
