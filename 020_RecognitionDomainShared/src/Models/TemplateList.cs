/*
 * Groups a list of templates under one exam type name.
 */
using System.Collections.Generic;

namespace Recognition.Domain.Shared.Models
{
    public class TemplateList
    {
        public string ExamType { get; set; }
        public List<Template> Templates { get; set; }
    }
}
