/*
 * Picks the recognition template name for a blank. It reads a JSON template mapping from the
 * injected source and filters it by the request's exam type, blank type, subtype and page. A
 * subject-specific template wins over a general one, and a miss or an error yields an empty string
 * instead of an exception.
 */
using Microsoft.Extensions.Logging;
using Recognition.Application.Contracts.Models;
using Recognition.Application.Contracts.Services;
using Recognition.Domain.Shared.Models;
using Recognition.Domain.Shared.Services;
using Shared.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Recognition.Application.Services;

internal class TemplateNameReader : ITemplateNameReader
{
    private readonly ITemplateMappingsSource _templateMappingsSource;
    private readonly ILogger<TemplateNameReader> _logger;

    public TemplateNameReader(
        ITemplateMappingsSource templateMappingsSource,
        ILogger<TemplateNameReader> logger)
    {
        _templateMappingsSource = templateMappingsSource;
        _logger = logger;
    }

    /// <summary>
    /// The mapping is fetched and parsed again on every call, and nothing is cached.
    /// </summary>
    public async Task<string> GetTemplateName(RecognitionArgs args)
    {
        try
        {
            var text = await _templateMappingsSource.GetResourceAsync();
            TemplateMapping? mapping = JsonSerializer.Deserialize<TemplateMapping>(text);

            // ExamType uses current-culture and BlankType invariant-culture case-insensitive
            // comparison, and a template PageNumber of 0 matches any page. A null mapping leaves
            // the list null.
            List<Template>? possibleTemplates = mapping?.Collection
                .Where(i => string.Equals(i.ExamType, args.ExamType, StringComparison.CurrentCultureIgnoreCase))
                .SelectMany(i => i.Templates)
                .Where(t => string.Equals(t.BlankType, args.BlankType, StringComparison.InvariantCultureIgnoreCase))
                .Where(t => t.BlankSubType == args.BlankSubType)
                .Where(t => t.PageNumber == 0 || t.PageNumber == args.PageNumber)
                .ToList();

            if (possibleTemplates == null || !possibleTemplates.Any())
                return string.Empty;

            // 1. Если есть шаблон с кодом предмета, возвращаем его.
            // 2. Если есть шаблон для всех предметов по ЕГЭ, возвращаем его.
            var template = possibleTemplates.FirstOrDefault(t => t.SubjectCode == args.SubjectCode)
                ?? possibleTemplates.FirstOrDefault(t => !t.SubjectCode.HasValue);

            // For subject 2 with one template coded 2 and one uncoded, the coded one wins. With
            // only a template coded 5 nothing matches and the name is empty.
            return template?.TemplateName ?? string.Empty;
        }
        catch (Exception e)
        {
            // Source, parsing and query errors are logged and fall through to the empty string.
            _logger.LogError("Не удалось прочитать TemplateMapping.json. {0}", e);
        }

        return string.Empty;
    }
}
