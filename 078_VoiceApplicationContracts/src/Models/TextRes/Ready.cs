/*
 * Ready-stage texts for the test, the task and the answer, plus Seconds, one part of TextResource.
 */
namespace Voice.Application.Contracts.Models.TextRes;

public class Ready
{
    public string ForTest { get; set; }

    public string ForTask { get; set; }

    public string ForAnswer { get; set; }

    public string Seconds { get; set; }
}
