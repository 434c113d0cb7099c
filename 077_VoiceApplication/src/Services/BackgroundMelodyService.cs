/*
 * Exposes background melodies by delegating to an injected melody source. File names pass through
 * unchanged, while a single melody is fetched by name, awaited, then converted by AutoMapper into
 * the shared File contract model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Voice.Application.Contracts.Services;
using Voice.Domain.Shared.Services;

namespace Voice.Application.Services;

internal class BackgroundMelodyService : IBackgroundMelodyService
{
    private readonly IBackgroundMelodySource _backgroundMelodySource;
    private readonly IMapper _mapper;
        
    public BackgroundMelodyService(IBackgroundMelodySource backgroundMelodySource,
        IMapper mapper)
    {
        _backgroundMelodySource = backgroundMelodySource;
        _mapper = mapper;
    }

    public List<string> GetBackgroundMelodyListAsync()
    {
        return _backgroundMelodySource.GetFileNamesAsync();
    }

    public async Task<Shared.Application.Contracts.Models.File> GetBackgroundMelodyAsync(string fileName)
    {
        var melody = await _backgroundMelodySource.GetBackgroundMelodyAsync(fileName);
        // The mapper configuration must hold a map from the source's melody type to File, or Map
        // throws at runtime.
        return _mapper.Map<Shared.Application.Contracts.Models.File>(melody);
    }
}
