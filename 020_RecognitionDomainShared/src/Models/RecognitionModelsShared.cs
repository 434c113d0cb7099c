/*
 * Data shapes for recognition: image bytes tagged by blank type and subtype, per-page reference
 * angle lists, and a template catalogue grouped by exam type under a versioned mapping.
 */
using Kim.Common.Infrastructure.Enums;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Recognition.Domain.Shared.Models
{
    public class ImageData
    {
        public BlankBarcodeType BlankBarcodeType { get; set; }
        public FormStationCodes BlankSubType { get; set; }
        public byte[] Data { get; set; }
    }
    public class ReferencePointConfig
    {
        public BlankBarcodeType BlankType { get; set; }
        public FormStationCodes BlankSubType { get; set; }
        public int PageNo { get; set; }
        public List<int> Angles { get; set; }
    }
    public class Template
    {

        /// <summary>
        /// Nullable, so a template may carry no subject code.
        /// </summary>
        public int? SubjectCode { get; set; }
        /// <summary>
        /// Unlike ReferencePointConfig, blank type and subtype here are a string and an int rather
        /// than enums.
        /// </summary>
        public string BlankType { get; set; }
        public int BlankSubType { get; set; }
        public int PageNumber { get; set; }
        public string TemplateName { get; set; }
    }

    public class TemplateList
    {
        public string ExamType { get; set; }
        public List<Template> Templates { get; set; }
    }
    public class TemplateMapping
    {
        public string ConfigVersion { get; set; }
        /// <summary>
        /// System.Text.Json reads and writes this list under the JSON name ExamTypes, not
        /// Collection.
        /// </summary>
        [JsonPropertyName("ExamTypes")]
        public List<TemplateList> Collection { get; set; }
    }

}
