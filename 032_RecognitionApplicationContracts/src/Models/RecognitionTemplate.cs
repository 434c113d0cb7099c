/*
 * Wraps a single template name, as returned by the service's template lookup.
 */
namespace Recognition.Application.Contracts.Models;

public class RecognitionTemplate
{
    public string Name { get; set; }
}
