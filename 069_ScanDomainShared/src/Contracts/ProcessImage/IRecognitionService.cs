/*
 * Recognizes a PNG image for a given blank type, subtype, page and subject; InitRecognitionModule
 * and Destroy handle setting up and tearing down the recognition module.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Models.Recognition;

namespace Scan.Domain.Shared.Contracts.ProcessImage;

public interface IRecognitionService
{
    RecognitionResult ProcessImage(byte[] pngImage,
       BlankBarcodeType blankType,
       FormStationCodes subType,
       int pageNo,
       int subjectCode);

    
    void InitRecognitionModule();

    void Destroy();

}
