/*
 * Select-one text holding an item name, one part of TextResource.
 */
namespace Voice.Application.Contracts.Models.TextRes;

public class SelectOne
{
    public string ItemName { get; set; }
}
