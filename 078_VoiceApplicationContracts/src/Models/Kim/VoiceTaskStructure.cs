/*
 * One task in the KIM structure, typed by TaskType and labelled, holding its task items.
 */
using Voice.Application.Contracts.Enums;

namespace Voice.Application.Contracts.Models.Kim;

public class VoiceTaskStructure
{
    public int Number { get; set; }
    public TaskType Type { get; set; }
    public string Label { get; set; }
    public List<VoiceTaskItemStructure> TaskItems { get; set; }
}
