/*
 * Wraps one hash string, which IKegeKimService.GetAnswersHash returns for a distribution.
 */
namespace Kege.Domain.Shared.Models;

public class HashResponse
{
    public string HashValue { get; set; }
}
