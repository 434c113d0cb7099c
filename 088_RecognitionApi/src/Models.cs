/*
 * Defines the JSON request and response shapes that the recognition client sends and reads, bound
 * to the server's models by property name. RecognitionArgs asks for a template name.
 * RecognitionInput carries one scan's image bytes with its template, blank type and page.
 * RecognitionResult returns success and alignment details, processed and preview images,
 * recognized fields with their symbols, and fragments.
 */
namespace RecognitionApi;

public class RecognitionArgs
{
    public string ExamType { get; set; }
    public int SubjectCode { get; set; }
    public string BlankType { get; set; }
    public int BlankSubType { get; set; }
    public int PageNumber { get; set; }
}

public class RecognitionInput
{
    public Guid ScanId { get; set; }
    /// <summary>
    /// The file bytes travel in the JSON body as a base64 string.
    /// </summary>
    public byte[] File { get; set; }
    public string TemplateName { get; set; }
    public string BlankType { get; set; }
    public int BlankSubType { get; set; }
    public int PageNumber { get; set; }
}

public class RecognitionTemplate
{
    public string Name { get; set; }
}

public class RecognitionResult
{
    public bool Success { get; set; }
    public string Error { get; set; }
    public bool AlignmentResult { get; set; }
    public string AlignmentError { get; set; }
    public double AlignmentRatio { get; set; }
    public string AlignmentMethod { get; set; }
    public string BlankType { get; set; }
    public byte[] ProcessedImage { get; set; }
    public byte[] PreviewImage { get; set; }
    /// <summary>
    /// No initializer is set, so this stays null when the response omits it.
    /// </summary>
    public List<RecognizeField> Fields { get; set; }
    public List<Fragment> Fragments { get; set; }
}

public class RecognizeField
{
    public string Name { get; set; }
    public string Type { get; set; }
    public byte[] Image { get; set; }
    public List<RecognizeSymbol> Symbols { get; set; }
}

public class RecognizeSymbol
{
    public string Value { get; set; }
    public float Prob { get; set; }
    public int Order { get; set; }
    public byte[] Image { get; set; }
}

public class Fragment
{
    public string Name { get; set; }
    public byte[] Image { get; set; }
}
