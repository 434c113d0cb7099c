/*
 * Holds a template name, the result type of GetTemplateNameAsync in IRecognitionService.
 */
namespace Recognition.Application.Contracts.Models;

public class RecognitionTemplate
{
    public string Name { get; set; }
}
