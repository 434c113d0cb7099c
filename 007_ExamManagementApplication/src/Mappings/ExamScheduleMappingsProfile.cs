/*
 * Converts scheduler core entities for regions, waves, subjects and exams into the exam schedule
 * contract models using AutoMapper. The region, wave and subject maps strip the type prefix from
 * the source code and name fields. The exam map renames the alternative date and copies the
 * subject and wave codes. Each map is declared on its own, and only in the entity-to-contract
 * direction.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models.ExamSchedule;
using Scheduler.Core.Entities;
using Exam = ExamManagement.Application.Contracts.Models.ExamSchedule.Exam;
using Region = Scheduler.Core.Entities.Region;
using Subject = Scheduler.Core.Entities.Subject;
using Wave = Scheduler.Core.Entities.Wave;

namespace ExamManagement.Application.Mappings;

internal class ExamScheduleMappingsProfile : Profile
{
    public ExamScheduleMappingsProfile()
    {
        // The source fields carry a Region prefix that the contract drops. AutoMapper matches by
        // name, so without these MapFrom calls Code and Name would not be filled.
        CreateMap<Region, Contracts.Models.ExamSchedule.Region>()
            .ForMember(d => d.Code, o =>
            {
                o.MapFrom(s => s.RegionCode);
            })
            .ForMember(d => d.Name, o =>
            {
                o.MapFrom(s => s.RegionName);
            });
        // Uses the same prefix-stripping pattern as the region map, here for WaveCode and
        // WaveName.
        CreateMap<Wave, Contracts.Models.ExamSchedule.Wave>()
           .ForMember(d => d.Code, o =>
           {
               o.MapFrom(s => s.WaveCode);
           })
           .ForMember(d => d.Name, o =>
           {
               o.MapFrom(s => s.WaveName);
           });
        // Uses the same prefix-stripping pattern again, for SubjectCode and SubjectName.
        CreateMap<Subject, Contracts.Models.ExamSchedule.Subject>()
           .ForMember(d => d.Code, o =>
           {
               o.MapFrom(s => s.SubjectCode);
           })
           .ForMember(d => d.Name, o =>
           {
               o.MapFrom(s => s.SubjectName);
           });

        // ExamDate, SubjectCode and WaveCode have the same name on both sides. The real rename is
        // AlternativeExamDate to AltDateTime, which name matching would miss.
        CreateMap<Scheduler.Core.Entities.Exam, Exam>()
           .ForMember(d => d.ExamDate, o =>
           {
               o.MapFrom(s => s.ExamDate);
           })
           .ForMember(d => d.AltDateTime, o =>
           {
               o.MapFrom(s => s.AlternativeExamDate);
           })
           .ForMember(d => d.SubjectCode, o =>
           {
               o.MapFrom(s => s.SubjectCode);
           })
           .ForMember(d => d.WaveCode, o =>
           {
               o.MapFrom(s => s.WaveCode);
           });


    }
}
