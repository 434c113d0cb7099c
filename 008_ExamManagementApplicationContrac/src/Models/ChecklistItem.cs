/*
 * One checklist entry as IChecklistService returns it: display name, ChecklistItemType and
 * completion flag.
 */
using ExamManagement.Application.Contracts.Enums;

namespace ExamManagement.Application.Contracts.Models;

public class ChecklistItem
{
    public int Id { get; set; }

    public string Name { get; set; } = null!;

    public ChecklistItemType ItemType { get; set; }

    public bool Completed { get; set; }
}
