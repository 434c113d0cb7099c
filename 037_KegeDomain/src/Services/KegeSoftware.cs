/*
 * Manages the set of registered software stored in the database and supplies the choice lists used
 * to edit it. Reads go through GetRegisteredSoftwareRaw, which loads rows with their programming
 * languages without tracking and returns null rather than an empty list, so GetRegisteredSoftware
 * and IsSoftwareRegistered treat an empty table as nothing registered. SaveRegisteredSoftware
 * makes the stored rows match an incoming list in a single save. GetSoftwareListFromFile imports
 * entries from an encoded .sft file, and GetSoftwareSettings combines an embedded XML catalogue
 * with option lists built from the SoftwareTypes and ProgrammingLanguage enums.
 */
using AutoMapper;
using Kege.Application.Contracts.Models.Software;
using Kege.Application.Contracts.Services;
using Kege.Domain.Shared.Entities;
using Kege.Ef;
using Kim.Extension;
using Kim.ProtocolEntities.Enums;
using Serializer = Kim.Serializer.Serializer;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using Softwares = Kege.Application.Contracts.Models.Software.Softwares;
using Software = Kege.Application.Contracts.Models.Software.Software;
using RegisteredSoftware = Kege.Application.Contracts.Models.Software.RegisteredSoftware;
using KimSoftware = Kim.ProtocolEntities.Items.RegisteredSoftware;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;
using System.IO;
using System.Threading.Tasks;
using System;

namespace Kege.Domain.Services;

internal class KegeSoftware : IKegeSoftware
{
    private readonly IRepository<KegeDbContext> _repository;
    private readonly IMapper _mapper;

    public KegeSoftware(IRepository<KegeDbContext> repository, IMapper mapper)
    {
        _repository = repository;
        _mapper = mapper;
    }

    /// <inheritdoc />
    public async Task<RegisteredSoftwareDto?> GetRegisteredSoftware()
    {
        var raw = await GetRegisteredSoftwareRaw();

        if (raw is null)
            return null;

        // Reaching here means raw has at least one row, so Max has values to compare; CreatedAt
        // becomes the newest CreatedAt among all rows.
        var softwareDto = new RegisteredSoftwareDto
        {
            Software = _mapper.Map<List<RegisteredSoftware>>(raw),
            CreatedAt = raw.Max(s => s.CreatedAt)
        };

        return softwareDto;
    }

    public SoftwareSettings GetSoftwareSettings()
    {
        // Groups the embedded catalogue entries by Category, so each category key maps to the list
        // of its entries.
        var softwareOptions = GetSoftwareOptionsFromXml()
            .GroupBy(s => s.Category)
            .ToDictionary(g => g.Key, g => g.ToList());

        return new SoftwareSettings
        {
            SoftwareOptions = softwareOptions,
            SoftwareTypeOptions = GetSoftwareTypesOptions(),
            ProgrammingLanguageOptions = GetProgrammingLanguageOptions()
        };
    }

    public List<RegisteredSoftware> GetSoftwareListFromFile(string filePath)
    {
        // Only the extension is checked here; content problems surface later from ReadSoftwareFile
        // as the same FormatException.
        if (!IsSftFile(filePath))
            throw new FormatException("Неверный формат файла.");

        return _mapper.Map<List<RegisteredSoftware>>(ReadSoftwareFile(filePath));
    }

    /// <inheritdoc />
    public async Task SaveRegisteredSoftware(List<RegisteredSoftware> software)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // Every stored row is loaded with its languages so that removals, updates and language
            // diffs below work against tracked entities.
            var dbSoftware = await ctx.KegeRegisteredSoftware
                .Include(s => s.ProgrammingLanguages)
                .ToListAsync();

            // Any stored row whose Id is absent from the incoming list is deleted; for example
            // stored Ids 1, 2, 3 and incoming Ids 1 and 0 delete 2 and 3, update 1 and insert one
            // new row.
            var incomingIds = software.Select(s => s.Id).ToHashSet();
            var softwareToRemove = dbSoftware.Where(s => !incomingIds.Contains(s.Id)).ToList();

            ctx.KegeRegisteredSoftware.RemoveRange(softwareToRemove);

            foreach (var incomingSoftware in software)
            {
                // An Id of 0 marks a new entry, which is inserted with its languages copied from
                // the incoming item.
                if (incomingSoftware.Id == 0)
                {
                    ctx.KegeRegisteredSoftware.Add(new KegeRegisteredSoftware
                    {
                        Name = incomingSoftware.Name,
                        Version = incomingSoftware.Version,
                        RegisterType = incomingSoftware.RegisterType,
                        SoftwareType = incomingSoftware.SoftwareType,
                        ProgrammingLanguages = incomingSoftware.ProgrammingLanguages?.Select(pl => new KegeProgrammingLanguage
                        {
                            ProgrammingLanguage = pl.Language
                        }).ToList() ?? []
                    });
                }
                else
                {
                    // An incoming nonzero Id with no stored row is skipped, not inserted.
                    var existingSoftware = dbSoftware.FirstOrDefault(s => s.Id == incomingSoftware.Id);
                    if (existingSoftware is null)
                        continue;

                    existingSoftware.Name = incomingSoftware.Name;
                    existingSoftware.Version = incomingSoftware.Version;
                    existingSoftware.RegisterType = incomingSoftware.RegisterType;
                    existingSoftware.SoftwareType = incomingSoftware.SoftwareType;

                    var existingLanguages = existingSoftware.ProgrammingLanguages.ToList();
                    var incomingLanguages = incomingSoftware.ProgrammingLanguages?.Select(pl => new KegeProgrammingLanguage
                    {
                        ProgrammingLanguage = pl.Language,
                        SoftwareId = existingSoftware.Id
                    }).ToList() ?? [];
                    
                    // Languages are matched by their ProgrammingLanguage value, not by row
                    // identity: stored languages missing from the incoming set are deleted.
                    foreach (var lang in existingLanguages.Where(lang => incomingLanguages.All(ul => ul.ProgrammingLanguage != lang.ProgrammingLanguage)))
                    {
                        ctx.KegeProgrammingLanguages.Remove(lang);
                    }

                    // Incoming languages not already stored are attached to the existing row;
                    // languages present on both sides are left untouched.
                    foreach (var lang in incomingLanguages.Where(lang => existingLanguages.All(el => el.ProgrammingLanguage != lang.ProgrammingLanguage)))
                    {
                        existingSoftware.ProgrammingLanguages.Add(lang);
                    }
                }
            }

            // Removals, inserts and updates are all written by this one save call.
            await ctx.SaveChangesAsync();
        });
    }

    /// <inheritdoc />
    public async Task<bool> IsSoftwareRegistered()
    {
        var registeredSoftwares = await GetRegisteredSoftwareRaw();

        if (registeredSoftwares is null)
            return false;

        // True only when every SoftwareTypes value has at least one row; with three enum values
        // and rows covering two, the result is false.
        var allTypesPresent = Enum.GetValues(typeof(SoftwareTypes)).Cast<SoftwareTypes>()
            .All(type => registeredSoftwares.Any(software => software.SoftwareType == type));

        // At least one programming language on any row is also required, no matter which row
        // carries it.
        var anyLanguagesPresent = registeredSoftwares.SelectMany(software => software.ProgrammingLanguages).Any();

        return allTypesPresent && anyLanguagesPresent;
    }

    private List<KimSoftware> ReadSoftwareFile(string filePath)
    {
        // Any failure while reading, decoding or deserializing is replaced by a FormatException
        // with the same message as the extension check.
        try
        {
            // The file text is read as Base64, decoded to bytes, turned into a UTF-8 string and
            // then passed to the serializer as a list of protocol entries.
            var base64 = File.ReadAllText(filePath);
            var jsonBytes = Convert.FromBase64String(base64);
            var jsonString = System.Text.Encoding.UTF8.GetString(jsonBytes);
            return Serializer.XSerializer.DeserializeFromStr<List<KimSoftware>>(jsonString);
        }
        catch
        {
            throw new FormatException("Неверный формат файла.");
        }
    }

    private List<Software>? GetSoftwareOptionsFromXml()
    {
        var assembly = Assembly.GetExecutingAssembly();
        // Takes the first embedded resource whose name contains "Softwares.xml" and returns null
        // if there is none.
        var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(r => r.Contains("Softwares.xml"));

        if (resourceName is null) return null;
        
        using var stream = assembly.GetManifestResourceStream(resourceName);

        if (stream is null)
            return null;

        using var reader = new StreamReader(stream);
        using var sr = new StringReader(reader.ReadToEnd());
            
        // Returns the Items of the deserialized Softwares root, or null when the result is not of
        // that type.
        return new XmlSerializer(typeof(Softwares)).Deserialize(sr) is Softwares softwares ? softwares.Items : null;
    }

    private bool IsSftFile(string filePath)
    {
        // The comparison ignores case, so ".SFT" passes; a path without an extension yields an
        // empty string and fails.
        return Path.GetExtension(filePath).Equals(".sft", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Builds one option per SoftwareTypes value, using the value's description as its display
    /// name.
    /// </summary>
    private List<SoftwareTypeOption> GetSoftwareTypesOptions() => Enum.GetValues(typeof(SoftwareTypes)).Cast<SoftwareTypes>().Select(e => new SoftwareTypeOption { Name = e.GetDescription(), Value = e }).ToList();

    /// <summary>
    /// Builds one option per ProgrammingLanguage value in the same way.
    /// </summary>
    private List<ProgrammingLanguageOption> GetProgrammingLanguageOptions() => Enum.GetValues(typeof(ProgrammingLanguage)).Cast<ProgrammingLanguage>().Select(e => new ProgrammingLanguageOption { Name = e.GetDescription(), Value = e }).ToList();

    private async Task<List<KegeRegisteredSoftware>?> GetRegisteredSoftwareRaw() => await _repository.ExecuteAsync(async ctx =>
    {
        // Rows are ordered by SoftwareType and read without tracking, so changes to them are never
        // saved.
        var raw = await ctx.KegeRegisteredSoftware
            .AsNoTracking()
            .Include(s => s.ProgrammingLanguages)
            .OrderBy(s => s.SoftwareType)
            .ToListAsync();

        // An empty result becomes null, which callers treat as nothing registered.
        return raw.Count > 0 ? raw : null;
    });
}
