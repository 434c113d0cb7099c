/*
 * Wraps a list of ExamModuleItem entries that starts empty rather than null.
 */
using System.Collections.Generic;

namespace ExamManagement.Domain.Shared.Models
{
    public class ExamModuleCollection
    {
        public ExamModuleCollection()
        {
            Items = new List<ExamModuleItem>();
        }

        /// <summary>
        /// The public setter can replace the list, even with null.
        /// </summary>
        public List<ExamModuleItem> Items { get; set; }
    }
}
