/*
 * Holds the exam type, subject code, blank type, blank subtype and page number that a template
 * lookup takes as input.
 */
namespace Recognition.Application.Contracts.Models;

public class RecognitionArgs
{
    public string ExamType { get; set; }

    public int SubjectCode { get; set; }

    public string BlankType { get; set; }

    public int BlankSubType { get; set; }

    public int PageNumber { get; set; }
}
