/*
 * Manages exam audio for a module. It checks whether the module's subject is an audio subject and
 * loads the listening KIM from the module's internet package into the KIM reader. It then serves
 * that KIM as an Ogg file and records playback events in the database. LoadAudioKimAsync must run
 * before GetAudioAsync, because the reader serves what was loaded for the same exam module id.
 */
using Audio.Application.Contracts.Enums;
using Audio.Application.Contracts.Models;
using Audio.Application.Contracts.Services;
using Audio.Domain.Shared.Entities;
using Audio.Domain.Shared.Services;
using Audio.Ef;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using FullPackage.Domain.Shared.Services;
using Kim.Entities.Packages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Scheduler.Core.Async;
using Scheduler.Core.Enums;

namespace Audio.Application.Services;

internal class AudioService : IAudioService
{
    private readonly IExamModulesService _examModulesService;
    private readonly IFullPackageService _fullPackageService;
    private readonly IInternetPackageService _internetPackageService;
    private readonly IKimReader _kimReader;
    private readonly ILogger<AudioService> _logger;
    private readonly IRepository<AudioDbContext> _repository;
    private readonly AutoMapper.IMapper _mapper;
    private readonly IMemoryCache _memoryCache;
    private readonly ISubjectSource _subjectSource;

    public AudioService(IRepository<AudioDbContext> repository,
        IExamModulesService examModulesService,
        ISubjectSource subjectSource,
        IInternetPackageService internetPackageService,
        IFullPackageService fullPackageService,
        IKimReader kimReader,
        IMemoryCache memoryCache,
        AutoMapper.IMapper mapper,
        ILogger<AudioService> logger)
    {
        _examModulesService = examModulesService;
        _subjectSource = subjectSource;
        _internetPackageService = internetPackageService;
        _fullPackageService = fullPackageService;
        _kimReader = kimReader;
        _memoryCache = memoryCache;
        _mapper = mapper;
        _logger = logger;

        _repository = repository;
    }

    /// <summary>
    /// Returns false when the exam module does not exist. Otherwise it looks up the module's
    /// subject by code, and First throws if no subject has that code.
    /// </summary>
    public async Task<bool> IsListeningAllowedAsync(int examModuleId)
    {
        var em = await _examModulesService.GetExamModuleAsync(examModuleId);
        if (em is null)
        {
            return false;
        }

        var subjects = await _subjectSource.GetSubjectsAsync();
        var subject = subjects.First(s => s.SubjectCode == em.SubjectCode);
        return subject.SubjectType == SubjectType.Audio;
    }

    /// <summary>
    /// Each step throws InvalidOperationException with a user-facing message: if the internet
    /// package is missing, if it has no listening package, or if the access key is not in the
    /// cache.
    /// </summary>
    public async Task LoadAudioKimAsync(int examModuleId)
    {
        var internetPackage = await _internetPackageService.GetByExamModuleAsync(examModuleId);
        if (internetPackage is null)
            throw new InvalidOperationException("Интернет-пакет не загружен");

        var packages = await _fullPackageService.ReadFullPackageAsync(internetPackage.PackageHash, PackageType.Listening);
        // Only the first listening package is used, and from it only the first KIM.
        var listeningPackage = packages.FirstOrDefault();
        if (listeningPackage is null)
            throw new InvalidOperationException("В интернет-пакете отсутствуют данные по аудированию.");

        // The system identity must already be cached under a key built from the module id; for
        // module 7 the key is "systemIdentity_7".
        if (!_memoryCache.TryGetValue<int>($"systemIdentity_{examModuleId}", out var systemIdentity))
            throw new InvalidOperationException("Ключ доступа к ЭМ не активирован.");

        _kimReader.LoadKimToMemory(listeningPackage.Kims.First(), systemIdentity, examModuleId);
    }

    public void UnloadAudioKim(int examModuleId)
    {
        // Drops whatever the reader holds for this module.
        _kimReader.ClearKimFromMemory(examModuleId);
    }

    public async Task<OggFile> GetAudioAsync(int examModuleId)
    {
        // Reads the KIM that LoadAudioKimAsync put into memory for this module, then maps it to
        // the contract OggFile.
        var oggFile = _kimReader.ReadKim(examModuleId);
        return _mapper.Map<OggFile>(oggFile);
    }

    public async Task RegisterPlaybackEventAsync(PlaybackEventArgs args)
    {
        // The time is taken once, before the database work, so first-playback and stop times
        // reflect when the event arrived.
        var time = DateTime.Now;

        await _repository.ExecuteAsync(async ctx =>
        {
            var playback = await ctx.Playbacks
                .FirstOrDefaultAsync(p => p.ExamModuleId == args.ExamModuleId);

            // Each exam module has one Playback row, which is created the first time any event
            // arrives for it.
            if (playback is null)
            {
                playback = new Playback { ExamModuleId = args.ExamModuleId };
                ctx.Playbacks.Add(playback);
            }

            // The file name is overwritten on every event, whatever its kind.
            playback.FileName = args.FileName;
            switch (args.Events)
            {
                case PlaybackEvents.Playback:
                    // The first Playback event sets FirstPlaybackTime; every later one updates
                    // LastPlaybackTime, so FirstPlaybackTime is never moved.
                    if (playback.FirstPlaybackTime is null)
                    {
                        playback.FirstPlaybackTime = time;
                    }
                    else
                    {
                        playback.LastPlaybackTime = DateTime.Now;
                    }
                    break;

                case PlaybackEvents.Stop:
                    playback.StopPlaybackTime = time;
                    break;
                // Other event kinds only update the file name, and they still create the row and
                // save it.
                default:
                    break;
            }

            await ctx.SaveChangesAsync();
        });
    }

    public async Task<PlaybackInfo> GetPlaybackInfoAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // Looks up the single playback row for the module and maps it to PlaybackInfo.
            var pb = await ctx.Playbacks
                .FirstOrDefaultAsync(p => p.ExamModuleId == examModuleId);
            return _mapper.Map<PlaybackInfo>(pb);
        });
    }
}
