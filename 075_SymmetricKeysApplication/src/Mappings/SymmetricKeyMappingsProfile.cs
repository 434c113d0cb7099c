/*
 * Turns domain symmetric keys, auditory plannings and key exchanges into contract models through
 * AutoMapper; the key map sums exchange participants and flattens file data, while the two
 * projections serve only ProjectTo queries into SymmetricKeyAuditorium.
 */
#nullable enable
using System.Linq;
using AutoMapper;
using Kim.Crypto.Infrastructure.KeyExchangeItems.KeyExchangeEntities;
using SymmetricKeys.Application.Contracts.Models;
using SymmetricKeys.Domain.Shared.Entities;
using KeyExchange = SymmetricKeys.Domain.Shared.Entities.KeyExchange;

namespace SymmetricKeys.Application.Mappings;

internal class SymmetricKeyMappingsProfile : Profile
{
    public SymmetricKeyMappingsProfile()
    {
        CreateMap<SymmetricKeys.Domain.Shared.Entities.SymmetricKey, Contracts.Models.SymmetricKey>()
            .ForMember(d => d.ParticipantCount,
                o => o.MapFrom(s => s.KeyExchanges.Sum(ke => ke.ParticipantCount)))
            .ForMember(d => d.FileName,
                o => o.MapFrom(s => s.Files.FileName))
            .ForMember(d => d.LoadDate,
                o => o.MapFrom(s => s.Files.CreateDate))
            .ForMember(d => d.AuditoriumCode,
                o => o.Ignore())
            .AfterMap((s, d) =>
            {
                // Takes the first exchange's code, or null when the key has no exchanges.
                d.AuditoriumCode = s.KeyExchanges.FirstOrDefault()?.AuditoriumCode;
            });


        CreateMap<AuditoryPlanning, KeyAuditorium>()
            .ForMember(d => d.Code, o => o.MapFrom(s => s.AuditoryCode));
        CreateProjection<KeyAuditorium, SymmetricKeyAuditorium>();
        // Maps AuditoriumCode onto Code explicitly, since the names differ.
        CreateProjection<KeyExchange, SymmetricKeyAuditorium>()
            .ForMember(d => d.Code, o => o.MapFrom(s => s.AuditoriumCode))
            .ForMember(d => d.ParticipantCount, o => o.MapFrom(s => s.ParticipantCount));
    }
}
