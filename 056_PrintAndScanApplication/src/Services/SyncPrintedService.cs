/*
 * Copies the printed count of an exam module from the print side to the scan side, reading the
 * module's single auditorium and every print request before writing the count.
 */
using ExamManagement.Application.Contracts.Services;
using PrintAndScan.Application.Contracts.Services;
using Print.Application.Contracts.Enums;
using Print.Application.Contracts.Services;
using Scan.Application.Contracts.Services;

namespace PrintAndScan.Application.Services
{
    /// <summary>
    /// Sets the printed count of the module's scan auditorium to the KIMs printed successfully in
    /// all its print queues.
    /// </summary>
    internal class SyncPrintedService : ISyncPrintedService
    {
        private readonly IAuditoriumService _auditoriumService;
        private readonly IPrintQueueService _printQueueService;
        private readonly IScanAuditoriumService _scanAuditoriumService;

        public SyncPrintedService(IAuditoriumService auditoriumService, IPrintQueueService printQueueService,
            IScanAuditoriumService scanAuditoriumService)
        {
            _auditoriumService = auditoriumService;
            _printQueueService = printQueueService;
            _scanAuditoriumService = scanAuditoriumService;
        }

        public async Task SyncAsync(int examModuleId)
        {
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId);
            var requests = await _printQueueService.GetPrintKimRequestsAsync(examModuleId);
            // Copies in any other status, such as Conflict or PrintInterruted, are not counted;
            // two requests with 3 and 2 Printed copies give 5.
            var printed = requests.SelectMany(r => r.UsedKims).Count(k => k.Status == PrintKimStatus.Printed);
            // An auditorium with a null Code is passed as code 0.
            await _scanAuditoriumService.SetPrintedAsync(examModuleId, auditorium.Code ?? 0, printed);
        }
    }
}
