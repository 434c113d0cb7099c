/*
 * Pairs of item Id and completion flag, sent in bulk to IChecklistService.SetStatusAsync.
 */
namespace ExamManagement.Application.Contracts.Models;

public class CheckListItemState
{
    public int Id { get; set; }

    public bool Completed { get; set; }
}
