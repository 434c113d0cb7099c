/*
 * A preparation and answer text pair, used by TextResource for both Durations and Actions.
 */
namespace Voice.Application.Contracts.Models.TextRes;

public class PrepAnswer
{
    public string Preparation { get; set; }

    public string Answer { get; set; }
}
