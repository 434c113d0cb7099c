/*
 * Checks image bytes for a blank type and returns an angle through out; callers must dispose it.
 */
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Shared.Contracts.ProcessImage;

public interface IBlankPointsService : IDisposable
{
    bool Validate(BlankType blankType, byte[] imageData, out int angle);
}
