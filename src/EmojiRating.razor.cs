using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RateMyService.Pages;

/// <summary>
/// The satisfaction question: a row of faces from very unhappy to very happy. The level clicked,
/// "1" to "5", is the answer.
/// </summary>
public class EmojiRating : ComponentBase
{
    private static readonly string[] Emojis = { "😠", "😞", "😐", "😊", "😄" };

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
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex gap-2");
        for (var level = 1; level <= Emojis.Length; level++)
        {
            var value = level.ToString();
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "type", "button");
            builder.AddAttribute(9, "class", answerValue == value ? "btn btn-primary fs-3" : "btn btn-outline-secondary fs-3");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create(this, () =>
            {
                answerValue = value;
                UpdateState();
            }));
            builder.AddContent(11, Emojis[level - 1]);
            builder.CloseElement();
        }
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
