/*
 * Builds a VoiceKimStructure from resources embedded in this assembly. It keeps the manifest
 * resource names containing "voice_techKim", picks the first XML and first PDF and every ".ogg"
 * name, then loads each through GetResourceData. The XML bytes go to MetaDataService, and its Data
 * is mapped with AutoMapper. The PDF bytes and audio entries are then attached, with audio names
 * shortened by GetFileName using TechKimPath.
 */
using AutoMapper;
using Kim.Creator;
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Voice.Domain.Shared.Models.Kim;
using Voice.Domain.Shared.Services;

namespace Voice.Domain.Services;

/// <summary>
/// Implementation of the <see cref="ITechKimReader"/> interface, for reading technical KIM.
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="TechKimReader"/> class.
/// </remarks>
/// <param name="mapper">The mapper instance.</param>
internal class TechKimReader(IMapper mapper) : ITechKimReader
{
    private readonly IMapper _mapper = mapper;

    /// <summary>
    /// Gets the path for technical KIM resources.
    /// </summary>
    protected virtual string TechKimPath => "Resources.voice_techKim";

    /// <inheritdoc />
    public VoiceKimStructure ReadKim(int examModuleId)
    {
        var executingAssembly = GetType().Assembly;
        var resourceNamespaces = executingAssembly.GetManifestResourceNames()
            .Where(n => n.Contains("voice_techKim"));
        // First throws InvalidOperationException when no name contains "tech_kim.xml" (likewise
        // for "tech_kim.pdf"), so a missing resource fails the whole read.
        var xmlFileData = resourceNamespaces.First(n => n.Contains(@"tech_kim.xml"));
        var pdfFileData = resourceNamespaces.First(n => n.Contains(@"tech_kim.pdf"));
        var audioFiles = resourceNamespaces.Where(n => n.Contains(".ogg")).ToList();
        var meta = MetaDataService.Instance(GetResourceData(executingAssembly, xmlFileData)).Data;
        var pdf = GetResourceData(executingAssembly, pdfFileData);
        var kim = _mapper.Map<VoiceKimStructure>(meta);
        // Set after mapping, so it replaces any KimNumber the mapper produced.
        kim.KimNumber = @"tech_kim";
        kim.Pdf = pdf;
        kim.KimAudio = audioFiles.Select(f =>
        {
            var audioSource = GetResourceData(executingAssembly, f);
            return new KimAudio
            {
                Name = GetFileName(f),
                Data = audioSource
            };
        }).ToList();
       
        return kim;
    }

    private string GetFileName(string fullFileName)
    {
        // A lookbehind on the overridable TechKimPath plus a dot, so group 1 holds the rest:
        // "X.Resources.voice_techKim.a1.ogg" gives "a1.ogg".
        var pattern =  @"(?<=" + TechKimPath + @"\.)(.*)";
        var match = Regex.Match(fullFileName, pattern);
        if (match.Success)
        {
            return match.Groups[1].Value;
        }
        // Names without the prefix are returned whole.
        return fullFileName;
    }

    /// <summary>
    /// Returns null when the assembly has no resource of that name, and the array is sized from the
    /// stream's Length.
    /// </summary>
    internal static byte[]? GetResourceData(Assembly assembly1, string s)
    {
        using var resourceStream = assembly1.GetManifestResourceStream(s);
        if (resourceStream == null)
        {
            return null;
        }
        var data = new byte[resourceStream.Length];
        resourceStream.Read(data, 0, data.Length);
        return data;
    }
}
