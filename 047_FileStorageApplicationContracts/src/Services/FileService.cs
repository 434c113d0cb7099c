/*
 * Reads, saves and deletes stored files for any DbContext that exposes Files. Each database step
 * runs inside the repository's ExecuteAsync callback, and entities come back as FileInfo through
 * the injected mapper.
 */
using System.Threading.Tasks;
using AutoMapper;
using FileStorage.Application.Contracts.Models;
using FileStorage.Ef.Extensions;
using Kim.Extension;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using System;
using System.IO;
namespace FileStorage.Application.Contracts.Services
{
    public class FileService<T> where T : DbContext, IFileStorageContext
    {
        private readonly IRepository<T> _repository;
        private readonly IMapper _mapper;
        public FileService(IRepository<T> repository, IMapper mapper)
        {
            _repository = repository;
            _mapper = mapper;

        }

        public async Task<Models.FileInfo> GetFileAsync(int fileId)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                // FindAsync looks up the row by primary key and yields null when no row has this
                // id.
                var data = await ctx.Files.FindAsync(fileId);
                return _mapper.Map<Models.FileInfo>(data);
            });
        }

        public async Task<Models.FileInfo> SaveFileAsync(string fileName)
        {
            // The whole file is loaded into memory and hashed before ExecuteAsync is called, so a
            // missing or unreadable path throws before any database work.
            var data = await File.ReadAllBytesAsync(fileName);
            var md5 = data.GetMd5Hash();
            return await _repository.ExecuteAsync(async ctx =>
            {
                // Only the name part of the path is stored: /data/in/report.pdf is saved as
                // report.pdf.
                var item = await ctx.Files.AddAsync(new Domain.Entities.Files
                {
                    Data = data,
                    FileName = Path.GetFileName(fileName),
                    CreateDate = DateTime.Now,
                    Md5 = md5
                });
                await ctx.SaveChangesAsync();
                return _mapper.Map<Models.FileInfo>(item.Entity);
            });
        }

        public async Task DeleteFileAsync(int fileId)
        {
            await _repository.ExecuteAsync(async ctx =>
            {
                var item = await ctx.Files.FindAsync(fileId);
                // An unknown id does nothing, and no save is issued.
                if (item is not null)
                {
                    ctx.Files.Remove(item);
                    await ctx.SaveChangesAsync();
                }
            });
        }
    }
}
