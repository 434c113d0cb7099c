/*
 * Database entity that holds a whole file's bytes with its name, creation time and MD5; the
 * database generates Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FileStorage.Domain.Entities;

/// <summary>
/// A file kept in the database.
/// </summary>
public class Files
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    public byte[] Data { get; set; }
    public string FileName { get; set; }
    public DateTime CreateDate { get; set; }
    public string Md5 { get; set; }
}
