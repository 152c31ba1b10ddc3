using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RateMyService.Pages;

/// <summary>
/// A place, typed by the respondent; each keystroke keeps the current text as the answer.
/// </summary>
public class Location : ComponentBase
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
        builder.OpenElement(5, "input");
        builder.AddAttribute(6, "class", "form-control");
        builder.AddAttribute(7, "type", "text");
        builder.AddAttribute(8, "autocomplete", "off");
        builder.AddAttribute(9, "value", answerValue);
        builder.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
        {
            answerValue = e.Value?.ToString();
            UpdateState();
        }));
        builder.CloseElement();
        builder.CloseElement();
    }

    public void UpdateState()
    {
        var answer = StateContainer.getAnswers().FirstOrDefault(a => a.QuestionID == QuestionId && a.ResponseID == ResponseID);
        if (answer == null)
        {
            StateContainer.SetAnswers(new Answer { AnswerValue = answerValue, QuestionID = QuestionId, ResponseID = ResponseID });
        }
        else
        {
            answer.AnswerValue = answerValue;
            StateContainer.updateAnswer(answer);
        }
    }
}
