/*
 * Button and confirmation texts for the answer stage, one part of TextResource.
 */
namespace Voice.Application.Contracts.Models.TextRes;

public class Answer
{
    public string ToNextQuestionBtnText { get; set; }

    public string EndAnswerBtnText { get; set; }

    public string ConfirmationText { get; set; }

    public string LastAnswerConfirmationText { get; set; }

    public string YesBtnText { get; set; }

    public string NoBtnText { get; set; }
}
