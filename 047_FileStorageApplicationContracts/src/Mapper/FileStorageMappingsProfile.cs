/*
 * Configures AutoMapper conversion from the domain Files entity to the FileInfo model, copying id,
 * name, creation date, MD5 and bytes member for member. ReverseMap also sets up the opposite
 * direction, from FileInfo back to Files.
 */
using AutoMapper;
using FileStorage.Application.Contracts.Models;

namespace FileStorage.Application.Contracts.Mapper
{
    public class FileStorageMappingsProfile:Profile
    {
        public FileStorageMappingsProfile()
        {
          
            CreateMap<Domain.Entities.Files, Models.FileInfo>()
                .ForMember(d => d.Id, s => s.MapFrom(o => o.Id))
                .ForMember(d => d.FileName, s => s.MapFrom(o => o.FileName))
                .ForMember(d => d.CreateDate, s => s.MapFrom(o => o.CreateDate))
                .ForMember(d => d.Md5, s => s.MapFrom(o => o.Md5))
                .ForMember(d => d.Data, s => s.MapFrom(o => o.Data))
                .ReverseMap()
                .AfterMap((d,s)=>
                { 
                });

        }
    }
}
