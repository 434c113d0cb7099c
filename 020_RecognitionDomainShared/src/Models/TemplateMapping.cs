/*
 * Holds a config version and the per-exam-type template lists, which System.Text.Json reads and
 * writes under the key ExamTypes.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Recognition.Domain.Shared.Models
{
    public class TemplateMapping
    {
        public string ConfigVersion { get; set; }

        [JsonPropertyName("ExamTypes")]
        public List<TemplateList> Collection { get; set; }
    }
}
