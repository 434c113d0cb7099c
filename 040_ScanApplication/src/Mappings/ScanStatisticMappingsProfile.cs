using AutoMapper;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models.ScanStatistic;

namespace Scan.Application.Mappings
{
    /// <summary>
    /// Профиль AutoMapper для преобразования сущностей статистики сканирования.
    /// </summary>
    internal partial class ScanStatisticMappingsProfile : Profile
    {
        /// <summary>
        /// Создает профиль AutoMapper для преобразования сущностей статистики сканирования.
        /// </summary>
        public ScanStatisticMappingsProfile() 
        {
            //перечисления
            CreateMap<Domain.Shared.Enums.ScanStats, Application.Contracts.Enums.ScanStats>().ReverseMap();

            CreateMap<ScanStatList, Application.Contracts.Models.ScanStatList>();
            CreateMap<StatItem, global::Scan.Application.Contracts.Models.StatItem>()
                .ForMember(d => d.StatType, o => o.MapFrom(s => s.StatType))
                .ForMember(d => d.Count, o => o.MapFrom(s => s.ActualCount))
                .ForMember(d => d.Total, o => o.MapFrom(s => s.TotalCount))
                    .AfterMap(mr);
        }

        /// <summary>
        /// Допустимо ли второе значение в связке двух значений в статистике.
        /// </summary>
        /// <param name="stat">Значение для проверки.</param>
        /// <returns>Возвращает true - значение допустимо, false - иначе.</returns>
        private bool IsSecondLevel(ScanStats stat)
        {
            switch (stat)
            {
                case ScanStats.ScansOk:
                case ScanStats.ScansToOffice:
                case ScanStats.ScansRec:
                case ScanStats.UniqueDiplomasOk:
                case ScanStats.UniqueDiplomasToOffice:
                case ScanStats.UniqueDiplomasRec:
                case ScanStats.UniqueDiplomasRescan:
                    return true;
                default:
                    return false;
            }
        }
    }
}
