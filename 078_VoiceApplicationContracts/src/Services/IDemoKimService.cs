/*
 * Returns the demo KIM and the instruction as byte arrays for a subject code, synchronously.
 */
using Shared.Application.Contracts.Models;

namespace Voice.Application.Contracts.Services;

public interface IDemoKimService
{
    byte[] GetDemoKim(int subjectCode);
    byte[] GetInstruction(int subjectCode);
}
