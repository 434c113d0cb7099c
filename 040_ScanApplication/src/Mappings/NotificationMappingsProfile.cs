/*
 * Registers the AutoMapper map from the domain notification item to the contract model, sending
 * the code enum across as its integer value.
 */
using AutoMapper;

namespace Scan.Application.Mappings;

internal class NotificationMappingsProfile : Profile
{
    public NotificationMappingsProfile()
    {
        CreateMap<Domain.Shared.Models.Notifications.NotificationItem, Contracts.Models.NotificationItem>()
            .ForMember(d => d.Message, o => o.MapFrom(s => s.Message))
            .ForMember(d => d.NotificationCode, o => o.MapFrom(s => (int) s.Code))
            .ForMember(d => d.CanExport, o => o.MapFrom(s => s.State != Domain.Shared.Enums.NotificationState.New));
    }
}
