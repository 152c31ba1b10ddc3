using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RateMyService.Pages;

/// <summary>
/// What EmojiRating, Location and File share: the parameters Question passes them, the labelled
/// block around their input, and one stored answer per question and response, added on the first
/// change and changed in place after it.
/// </summary>
public abstract class AnswerInput : ComponentBase
{
    [Parameter]
    public string? Description { get; set; }
    [Parameter]
    public Guid ResponseID { get; set; }
    [Parameter]
    public Guid QuestionId { get; set; }
    [Inject]
    private SurveyConfigState StateContainer { get; set; } = default!;
    public string? answerValue { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mb-3");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "class", "form-label");
        builder.AddContent(4, Description);
        builder.CloseElement();
        builder.AddContent(5, BuildInput);
        builder.CloseElement();
    }

    protected abstract void BuildInput(RenderTreeBuilder builder);

    public void UpdateState(string? value)
    {
        answerValue = value;
        var answer = StateContainer.GetAnswers().FirstOrDefault(a => a.QuestionID == QuestionId && a.ResponseID == ResponseID);
        if (answer == null)
        {
            StateContainer.AddAnswer(new Answer { AnswerValue = answerValue, QuestionID = QuestionId, ResponseID = ResponseID });
        }
        else
        {
            answer.AnswerValue = answerValue;
            StateContainer.UpdateAnswer(answer);
        }
    }
}
