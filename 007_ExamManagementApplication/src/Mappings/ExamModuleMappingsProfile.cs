/*
 * AutoMapper profile that turns domain exam-module data into the application's contract models.
 * Module entities are flattened into grid rows and detail models by pulling the exam date and
 * subject fields through the module's Exam and its InternetPackage. Display names, and for grid
 * rows the auditorium code, are filled in an AfterMap step that runs after member mapping.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Domain.Shared.Entities;
using ExamManagement.Domain.Shared.Models;
using ExamModuleGridItem = ExamManagement.Application.Contracts.Models.ExamModuleGridItem;
using ExamModule = ExamManagement.Domain.Shared.Entities.ExamModule;
using ExamModuleItem = ExamManagement.Application.Contracts.Models.ExamModuleItem;
using ExamModuleCollection = ExamManagement.Application.Contracts.Models.ExamModuleCollection;
using System.Linq;
using Kim.Extension;

namespace ExamManagement.Application.Mappings;

internal class ExamModuleMappingsProfile : Profile
{
    /// <summary>
    /// Item and collection maps rely on AutoMapper's same-name convention; only the item's Selected
    /// flag is ignored, so it keeps its default value.
    /// </summary>
    public ExamModuleMappingsProfile()
    {
        // API Models

        CreateMap<Domain.Shared.Models.ExamModuleItem, ExamModuleItem>()
            .ForMember(d => d.Selected, o => o.Ignore());

        CreateMap<Domain.Shared.Models.ExamModuleCollection, ExamModuleCollection>();
            
        // ReverseMap lets a contract ExamState be converted back to the domain enum as well.
        CreateMap<Domain.Shared.Enums.ExamState, Contracts.Enums.ExamState>().ReverseMap();
            
        // AuditoriumCode, ModuleName and ExamStateName are ignored in member mapping because
        // AfterMap computes them; without Ignore, configuration validation would report them as
        // unmapped.
        CreateMap<ExamModule, ExamModuleGridItem>()
            .ForMember(d => d.Id, o => o.MapFrom(s => s.Id))
            .ForMember(d => d.InternetPackageFileName, o => o.MapFrom(s => s.Exam.InternetPackage.FileName))
            .ForMember(d => d.ExamDate, o => o.MapFrom(s => s.Exam.ExamDate))
            .ForMember(d => d.SubjectCode, o => o.MapFrom(s => s.Exam.InternetPackage.SubjectCode))
            .ForMember(d => d.SubjectName, o => o.MapFrom(s => s.Exam.InternetPackage.SubjectName))
            .ForMember(d => d.SubjectType, o => o.MapFrom(m => m.Exam.InternetPackage.SubjectType))
            .ForMember(d => d.AuditoriumCode, o => o.Ignore())
            .ForMember(d => d.ModuleType , o => o.MapFrom(s => s.ModuleType))
            .ForMember(d => d.IsReserve, o => o.MapFrom(s => s.IsReserve))
            .ForMember(d => d.IsOvz, o => o.MapFrom(s => s.IsOvz))
            .ForMember(d => d.ExamState, o => o.MapFrom(s => s.ExamState))
            .ForMember(d => d.ModuleName, o => o.Ignore())
            .ForMember(d=>d.ExamStateName,o=>o.Ignore())
            .AfterMap((s, d) =>
            {
                // Names come from the GetDescription extension on the enum values rather than from
                // the enum names themselves.
                d.ModuleName = s.ModuleType.GetDescription();
                d.ExamStateName = s.ExamState.GetDescription();
                // For Personal modules AuditoriumCode stays null; otherwise it takes the first
                // auditorium's Code, or null when the list is empty.
                if (s.ModuleType != Domain.Shared.Enums.ModuleType.Personal)
                    d.AuditoriumCode = s.Auditoriums.FirstOrDefault()?.Code;
            });
        
        // The destination KeyActivateDate is sourced from the entity's KeyAcitvateDate, so the
        // names differ and need this explicit member.
        CreateMap<ExamModule, Contracts.Models.ExamModule>()
            .ForMember(d=>d.Id,o=>o.MapFrom(s=>s.Id))
            .ForMember(d=>d.ModuleType,o=>o.MapFrom(s=>s.ModuleType))
            .ForMember(d=>d.IsReserve,o=>o.MapFrom(s=>s.IsReserve))
            .ForMember(d=>d.IsOvz,o=>o.MapFrom(s=>s.IsOvz))
            .ForMember(d=>d.KeyActivateDate, o => o.MapFrom(m => m.KeyAcitvateDate))
            .ForMember(d=>d.ScanningStartDate,o=>o.MapFrom(m=>m.ScanningStartDate))
            .ForMember(d=>d.ExamState,o=>o.MapFrom(m=>m.ExamState))
            .ForMember(d=>d.ExamDate,o=>o.MapFrom(m=>m.Exam.ExamDate))
            .ForMember(d=>d.SubjectCode,o=>o.MapFrom(m=>m.Exam.InternetPackage.SubjectCode))
            .ForMember(d=>d.SubjectName,o=>o.MapFrom(m=>m.Exam.InternetPackage.SubjectName))
            .ForMember(d=>d.SubjectType,o=>o.MapFrom(m=>m.Exam.InternetPackage.SubjectType))
            .ForMember(d=>d.BlankSetType,o=>o.MapFrom(m=>m.Exam.InternetPackage.BlankSetType))
            .AfterMap((s, d) =>
            {
                // Unlike the grid map, these names are not ignored above, and no auditorium code
                // is set here.
                d.ModuleName = s.ModuleType.GetDescription();
                d.ExamStateName = s.ExamState.GetDescription();
            });
    }
}
