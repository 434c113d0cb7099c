using Kim.Extension;
using Scan.Domain.Shared.Models.ScanStatistic;

namespace Scan.Application.Mappings
{
    internal partial class ScanStatisticMappingsProfile
    {
        // the shown name of a stat and whether it is the second value of a pair
        private void mr(StatItem s, Contracts.Models.StatItem d)
        {
            d.Name = s.StatType.GetDescription(", ");
            d.IsSecondLevel = IsSecondLevel(s.StatType);
        }
    }
}
