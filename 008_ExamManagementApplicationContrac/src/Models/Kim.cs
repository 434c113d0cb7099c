/*
 * Named file with its raw bytes, grouped inside a KimPackage.
 */
namespace ExamManagement.Application.Contracts.Models;

public class Kim
{
    public string FileName { get; set; } = null!;

    public byte[] Data { get; set; } = null!;
}
