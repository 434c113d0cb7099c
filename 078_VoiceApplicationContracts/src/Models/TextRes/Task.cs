/*
 * Text holding a task number; inside this namespace the name Task means this class, not
 * System.Threading.Tasks.Task.
 */
namespace Voice.Application.Contracts.Models.TextRes;

public class Task
{
    public string TaskNo { get; set; }
}
