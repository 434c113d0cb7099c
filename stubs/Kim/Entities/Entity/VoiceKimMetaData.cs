// Replaces part of the outside Kim library: the XML metadata of a voice KIM (its tasks and timings).
using Kim.Integrations.Enums;

namespace Kim.Entities.Entity;

public class VoiceKimMetaData
{
    public string KimNumber { get; set; }
    public string ExamDate { get; set; }
    public string VariantCode { get; set; }
    public int SubjectCode { get; set; }
    public int DurationOvz { get; set; }
    public List<VoiceTaskMetaData> Tasks { get; set; } = new();
}

public class VoiceTaskMetaData
{
    public int Number { get; set; }
    public TaskType Type { get; set; }
    public string Label { get; set; }
    public List<VoiceTaskItemMetaData> TaskItems { get; set; } = new();
}

public class VoiceTaskItemMetaData
{
    public int Number { get; set; }
    public int PreparationDuration { get; set; }
    public int PageNumber { get; set; }
    public string WavName { get; set; }
    public List<VoiceAnswerMetaData> Answers { get; set; } = new();
}

public class VoiceAnswerMetaData
{
    public int Number { get; set; }
    public int AnswerDuration { get; set; }
    public int PageNumber { get; set; }
    public bool IsLast { get; set; }
    public string WavName { get; set; }
}
