/*
 * Maps the domain exam protocol and journal entities to same-named contract models by property
 * name.
 */
using AutoMapper;
using ExamManagement.Domain.Shared.Entities;

namespace ExamManagement.Application.Mappings;

internal class FinishExamMappingsProfile : Profile
{
    public FinishExamMappingsProfile()
    {
        CreateMap<ExamProtocol, Contracts.Models.ExamProtocol>();
        CreateMap<ExamJournal, Contracts.Models.ExamJournal>();
    }
}
