/*
 * Finds the rotation angles set for one blank type, subtype and page number in a JSON resource
 * whose name this class gives to its StringResource base. The parsed list is kept in the memory
 * cache under one key, so the resource is read and deserialized only when that entry is absent.
 */
using Kim.Common.Infrastructure.Enums;
using Microsoft.Extensions.Caching.Memory;
using Recognition.Domain.Shared.Models;
using Recognition.Domain.Shared.Services;
using Shared.Domain.Services;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Threading.Tasks;
using System.Linq;
using System;

namespace Recognition.Domain.Ege.Services
{
    internal class ReferencePointConfigService : StringResource, IReferencePointConfigService
    {
        private readonly IMemoryCache _cache;

        public ReferencePointConfigService(IMemoryCache cache)
        {
            _cache = cache;
        }

        protected override string ResourceName => "ReferencePointConig.json";
        public async Task<List<int>> GetAnglesAsync(BlankBarcodeType blankType, FormStationCodes blankSubType, int pageNo)
        {
            if (!_cache.TryGetValue("referencePointConfigs", out List<ReferencePointConfig>? referencePointConfigs))
            {
                var jsonData = await GetResourceAsync();

                // Enum fields in the JSON are matched by name, hence the string enum converter.
                var options = new JsonSerializerOptions
                {
                    Converters = { new JsonStringEnumConverter() }
                };

                referencePointConfigs = JsonSerializer.Deserialize<List<ReferencePointConfig>>(jsonData, options);

                _cache.Set("referencePointConfigs", referencePointConfigs);
            }
            // The first match wins, and a null list or no match gives an empty list, never null.
            var referencePointConfig = referencePointConfigs?.FirstOrDefault(i => i.BlankType == blankType && i.BlankSubType == blankSubType && i.PageNo == pageNo);

            return referencePointConfig?.Angles ?? new List<int>();
        }
    }
}
