/*
 * Manages the scan auditoriums of an exam module. It creates test, staff and regular auditoriums
 * and adds or updates them from print journals or a symmetric key. It also reads, saves, deletes
 * and lists them, and keeps their change logs, export time, printed count and notification
 * suppression. Finally, it reports which blank and form types are allowed.
 */
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface IScanAuditoriumService
{
    Task<int> CreateTestAuditoriumAsync(int examModuleId);
    Task<int> CreateStaffAuditoriumAsync(int examModuleId);
    Task AddOrUpdateScanAuditoriumsFromPrintJournalsAsync(int examModuleId);
    Task AddAuditoriumsFromKeyAsync(int examModuleId, int symmetricKeyId);
    Task<ScanAuditorium> CreateAuditoriumAsync(int examModuleId);
    /// <summary>
    /// skipDeleted defaults to false here but to true in GetAuditoriumListAsync, so the two calls
    /// return different sets when deleted auditoriums exist.
    /// </summary>
    Task<ScanAuditorium> GetAsync(int examModuleId, int auditoriumCode, bool skipDeleted = false);
    Task<ScanAuditorium> GetAsync(int scanAuditoriumExamId);
    /// <summary>
    /// editor defaults to an empty string here, while DeleteAsync has no default and always needs
    /// an editor.
    /// </summary>
    Task<ScanAuditorium> SaveAsync(int examModuleId, ScanAuditorium scanAuditorium, string editor = "");
    Task<bool> NeedToSetAuditoriumInfoAsync(int scanAuditoriumExamId);
    Task<List<ScanAuditoriumInfo>> GetScanAuditoriumsAsync(int examModuleId);
    Task<List<ScanAuditoriumListItem>> GetAuditoriumListAsync(int examModuleId, bool skipDeleted = true);
    Task<List<string>> GetAllowedBlankTypeNamesAsync(int examModuleId);
    Task DeleteAsync(int scanAuditoriumExamId, string editor);
    Task<bool> HasDuplicateAsync(int examModuleId, int auditoriumCode);
    Task<List<ScanAuditoriumLog>> GetChangeLogAsync(int scanAuditoriumExamId);
    Task<ScanAuditorium> UpdateExportTime(int scanAuditoriumExamId, DateTime exportTime);
    Task<int> CreateScanAuditoriumAsync(int examModuleId);
    Task SetPrintedAsync(int examModuleId, int auditoriumCode, int? pritedCount);
    Task<IgnoreNotificationInfo> GetIgnoreNotificationInfo(int scanAuditoriumExamId);
    Task<IgnoreNotificationInfo> SetIgnoreNotificationsAsync(int scanAuditoriumExamId);

    Task<List<FormType>> GetAllowedFromTypesAsync(int examModuleId, int scanAuditoriumCode);
    Task<List<BlankType>> GetAllowedBlankTypesAsync(int examModuleId);

}
