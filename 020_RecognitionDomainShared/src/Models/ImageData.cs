/*
 * Carries raw image bytes along with the blank type and sub-type they belong to.
 */
using Kim.Common.Infrastructure.Enums;

namespace Recognition.Domain.Shared.Models
{
    public class ImageData
    {
        public BlankBarcodeType BlankBarcodeType { get; set; }
        public FormStationCodes BlankSubType { get; set; }
        public byte[] Data { get; set; }
    }
}
