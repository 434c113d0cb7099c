/*
 * All text groups returned by IVoiceKimService.GetTextResourceAsync for one exam module and KIM
 * number.
 */
namespace Voice.Application.Contracts.Models.TextRes;

public class TextResource
{
    public PrepAnswer Durations { get; set; }

    public PrepAnswer Actions { get; set; }

    public Ready Ready { get; set; }

    public Preparation Preparation { get; set; }

    /// <summary>
    /// Task resolves to the TextRes Task class here, because types of the enclosing namespace take
    /// precedence over imported ones.
    /// </summary>
    public Task Task { get; set; }

    public Answer Answer { get; set; }

    public SelectOne SelectOne { get; set; }
}
