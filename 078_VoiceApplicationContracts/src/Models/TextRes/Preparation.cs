/*
 * Button and confirmation texts for the preparation stage, one part of TextResource.
 */
namespace Voice.Application.Contracts.Models.TextRes;

public class Preparation
{
    public string EndPreparationBtnText { get; set; }

    public string ConfirmationText { get; set; }

    public string YesBtnText { get; set; }

    public string NoBtnText { get; set; }
}
