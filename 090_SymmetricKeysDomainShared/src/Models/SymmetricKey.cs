/*
 * Plain model of one key: computer hash, auditorium code, participant count and raw key bytes.
 */
namespace SymmetricKeys.Domain.Shared.Models;

public class SymmetricKey
{
    public string ComputerUniqueHash { get; set; }
    public int AuditoriumCode { get; set; }
    public int ParticipantCount { get; set; }
    public byte[] Data { get; set; }
}
