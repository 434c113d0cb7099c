/*
 * Defines AutoMapper maps from ScanAuditoriumExam to two statistic views, ScanAuditorium and
 * ScanAuditoriumStats. Codes and module type are read through the Auditorium, ExamModule and Exam
 * chain, and the stat item lists in both views go through the ScanStatisticStatItem to StatItem
 * map.
 */
using AutoMapper;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Models.ScanStatistic;

namespace Scan.Domain.Mappings;
internal class ScanStatisticMappingsProfile : Profile
{
	public ScanStatisticMappingsProfile()
	{
		CreateMap<ScanAuditoriumExam, ScanAuditorium>()
			.ForMember(d => d.SubjectCode, o => o.MapFrom(s => s.Auditorium.ExamModule.Exam.SubjectCode))
			.ForMember(d => d.AuditoriumCode, o => o.MapFrom(s => s.Auditorium.Code))
			.ForMember(d => d.ParticipantCount, o => o.MapFrom(s => s.ParticipantCount))
			.ForMember(d => d.PrintedWorkCount, o => o.MapFrom(s => s.PrintedSetCount))
			.ForMember(d => d.ModuleType, o => o.MapFrom(s => s.Auditorium.ExamModule.ModuleType))
			.ForMember(d => d.MissingRequiredForms, o => o.MapFrom(s => s.MissingRequiredForms))
			.ForMember(d => d.StatItems, o => o.MapFrom(s => s.StatItems));

		CreateMap<ScanStatisticStatItem, StatItem>();

		CreateMap<ScanAuditoriumExam, ScanAuditoriumStats>()
			.ForMember(d => d.AuditoriumCode, o => o.MapFrom(s => s.Auditorium.Code))
			.ForMember(d => d.Stats, o => o.MapFrom(s => s.StatItems));
	}
}
