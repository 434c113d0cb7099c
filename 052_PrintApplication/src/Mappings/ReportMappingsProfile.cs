/*
 * AutoMapper profile that fills ExamInfo report models from station, exam module and auditorium
 * data. It also maps token certificates to CertificateInfo in both directions.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using Kim.ProtocolEntities.Acts;
using Print.Domain.Shared.Models;
using System.Collections.Generic;

namespace Print.Application.Mappings
{
    internal class ReportMappingsProfile : Profile
    {
        public ReportMappingsProfile()
        {
            CreateMap<Station, ExamInfo>();
            CreateMap<ExamModule, ExamInfo>();
            // An auditorium with no Code is reported as auditorium 0.
            CreateMap<Auditorium, ExamInfo>()
                .ForMember(d => d.AuditoriumCode, o => o.MapFrom(s => s.Code.GetValueOrDefault(0)));
            CreateMap<Crypto.Application.Contracts.Models.TokenCertificate, CertificateInfo>().ReverseMap();

        }
    }
}
