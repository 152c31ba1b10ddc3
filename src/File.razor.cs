using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace RateMyService.Pages;

/// <summary>
/// A file picker; the name of the file chosen is the answer.
/// </summary>
public class File : ComponentBase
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
        builder.OpenComponent<InputFile>(5);
        builder.AddAttribute(6, "class", "form-control");
        builder.AddAttribute(7, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, e =>
        {
            answerValue = e.File.Name;
            UpdateState();
        }));
        builder.CloseComponent();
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
