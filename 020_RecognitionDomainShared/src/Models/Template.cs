/*
 * Names one template for a blank type, sub-type and page number, with a subject code that may be
 * null.
 */
namespace Recognition.Domain.Shared.Models
{
    public class Template
    {
        public int? SubjectCode { get; set; }
        public string BlankType { get; set; }
        public int BlankSubType { get; set; }
        public int PageNumber { get; set; }
        public string TemplateName { get; set; }
    }
}
