/*
 * Pairs an internet package id with a list of exam module items.
 */
using System.Collections.Generic;

namespace ExamManagement.Application.Contracts.Models;

public class ExamModuleCollection
{
    public ExamModuleCollection()
    {
        // Starts empty, so Items.Add works right after construction.
        Items = new List<ExamModuleItem>();
    }
    public int InternetPackageId { get; set; }
    public List<ExamModuleItem> Items { get; set; } 
}
