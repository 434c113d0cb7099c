/*
 * Defines AutoMapper maps for print journals. The exam-management and contract models map both
 * ways, and the domain entity has a query projection. Station and exam-module maps stamp their
 * shared fields onto a list of contract journals that already exists.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using Scan.Domain.Shared.Contracts;

namespace Scan.Application.Mappings;

internal class PrintJournalMappingsProfile : Profile
{
    public PrintJournalMappingsProfile()
    {
        CreateMap<PrintJournal, Contracts.Models.PrintJournal>()
            .ReverseMap();

        CreateProjection<Domain.Shared.Entities.PrintJournal, Contracts.Models.PrintJournal>();

        // AfterMap changes only items already in the destination list, so an empty list stays
        // empty.
        CreateMap<Station, List<Contracts.Models.PrintJournal>>()
            .AfterMap((s, d) =>
            {
                d.ForEach(i =>
                {
                    i.RegionCode = s.RegionCode;
                    i.StationCode = s.StationCode;
                });
            });

        CreateMap<ExamModule, List<Contracts.Models.PrintJournal>>()
            .AfterMap((s, d) =>
            {
                d.ForEach(i =>
                {
                    i.ExamDate = s.ExamDate;
                    i.SubjectCode = s.SubjectCode;
                    // A null auditorium code is stored as 0.
                    i.AuditoriumCode = s.AuditoriumCode ?? 0;
                });
            });
    }
}
