/*
 * Converts token certificates in both directions between the crypto library's contract model and
 * the exam management domain entity.
 */
using AutoMapper;
using Crypto.Application.Contracts.Models;
using ExamManagement.Domain.Shared.Entities;
using TokenCertificate = ExamManagement.Domain.Shared.Entities.TokenCertificate;

namespace ExamManagement.Application.Mappings;

internal class TokenCertificateMappingsProfile : Profile
{
    public TokenCertificateMappingsProfile()
    {
        // Id is never copied into the entity, so the entity keeps the Id it already had or its
        // default. ReverseMap adds the entity-to-crypto direction by member name.
        CreateMap<Crypto.Application.Contracts.Models.TokenCertificate, TokenCertificate>()
            .ForMember(d => d.Id, o =>
            {
                o.Ignore();
            })
            .ReverseMap();
    }
}
