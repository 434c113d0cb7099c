using System.Collections.Generic;

namespace Scan.Domain.Shared.Models.ScanStatistic;

public class ScanAuditoriumStats
{
    public int AuditoriumCode { get; set; }
    public List<StatItem> Stats { get; set; }
        
    /// <summary>
    /// Флаг запрета на формирование пакета для аудитории: запрет выставляется при условии:
    /// <list type="string">
    /// <item>не заполнены поля checkbox "заблокировать аудиторию/станцию" и поле "результат пересчета бланка"</item>
    /// <item>аудитория не отработана в пооперационном режиме технологом</item>
    /// </list>
    /// Устанавливается в 0, когда выполняется обработка аудитории.
    /// </summary>
    public int ExportForbidden { get; set; }
}
