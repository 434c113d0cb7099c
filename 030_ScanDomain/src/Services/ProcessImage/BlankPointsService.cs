/*
 * Validate ignores the blank type and image bytes, always reports success and sets the angle to
 * zero. Dispose does nothing.
 */
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Services.ProcessImage;

/// <summary>
/// Сервис расчета опорных точек на изображении бланка
/// </summary>
internal class BlankPointsService : IBlankPointsService, IDisposable
{
    #region Инфраструктура

    public void Dispose()
    {
    }

    #endregion

    #region Реализация IBlankPointsService

    public bool Validate(BlankType blankType, byte[] imageData, out int angle)
    {
        angle = 0;
        return true;
    }

    #endregion
}
