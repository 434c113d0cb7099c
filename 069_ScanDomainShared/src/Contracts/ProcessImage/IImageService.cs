using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Shared.Contracts.ProcessImage;

public interface IImageService
{
    string GetContentType(string fileName);

    byte[] EncodeDecode(byte[] image, int scanSessionId);

    Task<bool> IsEmpty(byte[] image);


    /// <summary>
    /// Rotates the /passed image by specified angle asynchronously.
    /// </summary>
    /// <param name="image">Образ бланка</param>
    /// <param name="angle">Угол, на который нужно повернуть, в градусах</param>
    /// <param name="mimeType">mime type для новго образа</param>
    /// <returns>Повернутый образ бланка</returns>
    Task<byte[]> RotateAsync(byte[] image, int angle, string mimeType);

    /// <summary>
    /// Retrieves the specified rectangle of the pixel data
    /// Allows to crop the image.
    /// </summary>
    /// <param name="image">Картинка в байтах</param>
    /// <param name="mimeType">mime type для новго образа</param>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>  
    /// <returns>A allocation list of bytes of pixel data</returns>
    Task<byte[]> CropImageAsync(byte[] image, string mimeType, int x, int y, int width, int height);

    Task<byte[]> AutoRotateImageAsync(byte[] image, string mimeType, List<Barcode> barcodes, BlankBarcodeType blankType,
        FormStationCodes blankSubType);

    Task<byte[]> ConvertToTiffAsync(byte[] image);

    Task<BadFormatType> CheckImageFormatAsync(byte[] image);

}
