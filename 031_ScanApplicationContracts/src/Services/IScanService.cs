/*
 * Contract for working with scanned sheets. It lists and fetches scan records and their image
 * files by Guid, and deletes, reorders, rotates and comments on them. It groups scans into
 * sessions, checks and sets blank numbers, blank types and form types, and converts a scan to TIFF
 * bytes. Every member returns a Task for callers to await.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Application.Contracts.Enums;
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface IScanService
{
    /// <summary>
    /// When only the id is passed, filter defaults to ScanStats.All and deleted scans are left out.
    /// </summary>
    Task<List<ScanMetadata>> GetScansAsync(int scanAuditoriumExamId, ScanStats filter = ScanStats.All, bool includeDeleted = false);

    Task<ScanMetadata> GetScanAsync(Guid id);

    Task<ScanWithFile> GetScanWithFileAsync(Guid id);

    Task RemoveScansAsync(List<Guid> id);

    /// <summary>
    /// Batch-hoz nem jo
    /// </summary>
    Task SaveScanAsync(ScannedImage image);

    Task<ScanFile> GetScanFileAsync(Guid id);

    /// <summary>
    /// The crop region comes in through CropImageInput, and the result is a ScanFile.
    /// </summary>
    Task<ScanFile> GetCroppedScanFileAsync(Guid id, CropImageInput input);

    Task<int> GetScansCountAsync(int examId, int auditoriumCode);

    /// <summary>
    /// Ez csak a TestScan miatt van
    /// </summary>
    Task ChangeScansOrderAsync(List<ScanOrder> orders);

    Task ChangeScanRotationAsync(Guid id, int angle);

    Task SortAsync(int scanAuditoriumExamId);

    Task<List<ScanSession>> GetSessionsAsync(int scanAuditoriumExamId, bool includeDeleted = false);

    Task<ScanSessionInfo> GetSessionInfoAsync(int examModuleId);

    Task SetCommentAsync(string comment, List<Guid> ids);

    /// <summary>
    /// Returns an int for a QR string within a scan session, read according to the given
    /// BlankBarcodeType.
    /// </summary>
    Task<int> ParseBlankSubjectCodeByQr(int scanSessionId, BlankBarcodeType bt, string qr);

    Task<bool> CanChangeBlankNumberOrTypeAsync(Guid scanId);
    /// <summary>
    /// The duplicate check takes the scan's own id along with the scanAuditoriumExamId and the
    /// barcode.
    /// </summary>
    Task<bool> HasDuplicateAsync(Guid scanId, int scanAuditoriumExamId,  string barcode);
    Task<bool> IsValidEan13Async(string barcode);
    Task<bool> IsValidBlankBarcodeTypeAsync(string barcode);
    Task SetBlankNumberAsync(Guid scanId,  string barcode);
    Task SetBlankTypeAsync(Guid scanId, BlankType blankType);
    Task SetFormTypeAsync(Guid scanId, FormType type);
    Task UpdateScanAsync(Guid scanId, string recognitionJson);
    Task LogUsedScannerAsync();
    Task<byte[]> ConvertToTiffAsync(Guid id);
}
