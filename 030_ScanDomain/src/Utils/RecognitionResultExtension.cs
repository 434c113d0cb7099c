/*
 * Looks up recognized fields by name, by predicate or by regex mask.
 */
namespace Scan.Domain.Utils;

using System.Text.RegularExpressions;

using Shared.Models.Recognition;

public static class RecognitionResultExtension
{
    public static RecognizeField FindField(this RecognitionResult recognitionResult, string name)
    {
        // Comparison ignores case using the current culture. The first match is returned, or null
        // when none is found.
        return recognitionResult.Fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.CurrentCultureIgnoreCase));
    }

    public static List<RecognizeField> FindFields(this RecognitionResult recognitionResult, Func<RecognizeField, bool> predicate)
    {
        return recognitionResult.Fields.Where(predicate).ToList();
    }

    public static List<RecognizeField> FindFields(this RecognitionResult recognitionResult, string mask)
    {
        // The mask is not anchored, so a field matches if the pattern occurs anywhere in its name.
        var r = new Regex(mask);
        return recognitionResult.Fields.Where(f => r.IsMatch(f.Name)).ToList();
    }
}
