/*
 * Builds the XML export of one workstation's exam result. The constructor copies exam and station
 * details from ExamInfo, the variant numbers and agreement date from KegeKim, and the checksum
 * from GetAnswersHash. It then turns each task into a Question: field tasks export their first
 * stored answer as plain text, and table tasks export the JSON array built by GetTableAnswerJson.
 * Every task must have AnswerStructure and KegeAnswers loaded, because both are read without null
 * checks.
 */
using System.Text.Json;
using Kege.Domain.Shared.Extensions;
using Newtonsoft.Json;

namespace Kege.Domain.Shared.Models.Export;

[Serializable]
[XmlRoot("WorkstationExam")]
public class WorkstationExam
{
    public WorkstationExam(){}

    public WorkstationExam(ExamInfo ei, KegeKim kim, string hash, string version)
    {
        AuditoriumNumber = ei.AuditoriumCode;
        Place = ei.ComputerNumber;
        RegionCode = ei.RegionCode;
        SubjectCode = ei.SubjectCode;
        StationCode = ei.StationCode;
        
        Variant = kim.VariantNumber;
    
        // Day-first format with a two-digit day and month and a four-digit year.
        ExamDate = ei.ExamDate.ToString("dd.MM.yyyy");

        Number = kim.BrNumber;
        StuffCode = kim.KimNumber;
        
        // The hash covers the KIM number and all answers; GetAnswersHash walks table cells column
        // by column.
        CheckSum = kim.KegeTasks.ToList().GetAnswersHash(kim.KimNumber);

        AgreementDate = kim.AgreementDate?.ToString("dd.MM.yyyy HH:mm:ss") ?? "";
        
        IsReserveStation = ei.IsReserve;
        
        StationType = ei.IsOvz ? 3 : 1;
        
        // A fixed value that the constructor never changes.
        FinishType = 2;

        ComputerHashID = hash;

        StationVersion = version;

        // Counts tasks that have at least one stored answer, not individual cells, so a table task
        // with five filled cells counts once.
        AnswersCount = kim.KegeTasks.Count(t => t.KegeAnswers.Count > 0);
        
        // Questions keep the order in which KegeTasks enumerates the tasks.
        Question = new Question[kim.KegeTasks.Count];
        var tasks = kim.KegeTasks.ToList();
        for (var i = 0; i < tasks.Count; i++)
        {
            var task = tasks[i];
            string answerValue;
        
            // global:: is needed because inside Kege.Domain.Shared.Models the name Kim would
            // resolve to the Kege.Domain.Shared.Models.Kim namespace.
            if (task.AnswerStructure.AnswerType == global::Kim.Integrations.Enums.AnswerType.Field)
            {
                var answer = task.KegeAnswers.FirstOrDefault();
                // Null when the task has no answers.
                answerValue = answer?.Value;
            }
            else
            {
                // Any type other than Field is exported as a table.
                answerValue = GetTableAnswerJson(task);
            }
            
            Question[i] = new Question(task, answerValue);
        }
    }

    /// <summary>
    /// Returns null for a task with no answers. Otherwise it serializes one object per row, holding
    /// a 1-based row label as a string and an array of width cell values, with missing cells as
    /// empty strings. For width 2, height 1 and one answer "5" at row 0, column 0, the result is
    /// [{"row":"1","value":["5",""]}].
    /// </summary>
    private string GetTableAnswerJson(KegeTask task)
    {
        if (task.KegeAnswers.Count == 0)
            return null;

        var width = task.AnswerStructure.TableAnswWidth;
        var height = task.AnswerStructure.TableAnswHeight;

        // Keys are zero-based (Row, Column); two answers for the same cell make ToDictionary
        // throw.
        var lookup = task.KegeAnswers
            .ToDictionary(a => (a.Row, a.Column), a => a.Value ?? string.Empty);

        // Rows are emitted in order and each row's cells run left to right, which is the opposite
        // nesting to the checksum.
        var rows = Enumerable.Range(1, height)
            .Select(row => new
            {
                row = row.ToString(),
                value = Enumerable.Range(1, width)
                    .Select(col => lookup.TryGetValue((row - 1, col - 1), out var val) ? val : string.Empty)
                    .ToArray()
            });
        
        var json = JsonConvert.SerializeObject(rows);

        return json.Replace("\"Answers\"", " \"Answers\"");
    }
    
    [XmlAttribute]
    public int AuditoriumNumber { get; set; }
    
    [XmlAttribute]
    public int Place { get; set; }

    [XmlAttribute]
    public int AnswersCount { get; set; }

    [XmlAttribute]
    public int RegionCode { get; set; }
    
    [XmlAttribute]
    public int StationCode { get; set; }
    
    [XmlAttribute]
    public int SubjectCode { get; set; }
    
    [XmlAttribute]
    public int Variant { get; set; }
    
    [XmlAttribute]
    public string ExamDate { get; set; }
    
    [XmlAttribute]
    public string Number { get; set; }
    
    [XmlAttribute]
    public string StuffCode { get; set; }
    
    [XmlAttribute]
    public string CheckSum { get; set; }
    
    [XmlAttribute]
    public string ComputerHashID { get; set; }
    
    [XmlAttribute]
    public string AgreementDate { get; set; }
    
    [XmlAttribute]
    public bool IsReserveStation { get; set; }
    
    [XmlAttribute]
    public int FinishType { get; set; }
    
    [XmlAttribute]
    public int StationType { get; set; }
    
    [XmlAttribute]
    public string StationVersion { get; set; }

    /// <summary>
    /// JsonPropertyName keeps the name Question under System.Text.Json, and XmlElement writes each
    /// item as a repeated Question element with no wrapper.
    /// </summary>
    [XmlElement("Question")]
    [JsonPropertyName("Question")]
    public Question[] Question { get; set; }
}
