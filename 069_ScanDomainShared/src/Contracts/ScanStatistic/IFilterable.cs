/*
 * Settable fields that the statistics filter scans on: id, subject, EAN-13 and QR text, blank type
 * and subtype, bad format, comment, page and neighbour flags.
 */
using Kim.Common.Infrastructure.Enums;

namespace Scan.Domain.Shared.Contracts.ScanStatistic;

public interface IFilterable
{
    Guid Id { get; set; }
    int SubjectCode { get; set; }
    string Ean13 { get; set; }
    string QrCode { get; set; }   
    BlankBarcodeType BlankType { get; set; }
    FormStationCodes BlankSubType { get; set; }
    BadFormatType BadFormatType { get; set; }
    string Comment { get; set; }
    bool NotFoundNextBlank { get; set; }
    bool NotFoundPreviousBlank { get; set; }
    int PageNo { get; set; }
}
