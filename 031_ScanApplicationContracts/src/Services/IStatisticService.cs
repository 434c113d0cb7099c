/*
 * Contract for scan statistics. Calculation runs either by exam module and auditorium code or by
 * scanAuditoriumExamId, and results can be read, cleared and summarised per exam module.
 */
using Scan.Application.Contracts.Models;
using System.Threading.Tasks;

namespace Scan.Application.Contracts.Services;
public interface IStatisticService
{
    Task CalcAsync(int examModuleId, int auditoriumCode);
    Task CalcAsync(int scanAuditoriumExamId);
    Task <ScanStatList> GetStatisticAsync(int scanAuditoriumExamId);
    Task ClearStatsAsync(int scanAuditoriumExamId);
    Task<Summary> GetSummaryAsync(int examModuleId);
}
