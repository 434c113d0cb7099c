/*
 * Finds candidate reference points in raw image bytes, then checks them against configured angles.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Recognition.Domain.Shared.Services
{
    public interface IReferencePointService
    {
        List<Point> Find(byte[] image);
        bool Validate(List<Point> candidates, List<int> configAngles);
    }
}
