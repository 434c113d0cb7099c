/*
 * Persists a working directory path under an integer key.
 */
namespace Kege.Domain.Shared.Entities;

public class KegeWorkingDirectory
{
    [Key]
    public int Id { get; set; }
    public string Path { get; set; }
}
