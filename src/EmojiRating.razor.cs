using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RateMyService.Pages;

/// <summary>
/// The satisfaction question: a row of faces from very unhappy to very happy. The level clicked,
/// "1" to "5", is the answer.
/// </summary>
public class EmojiRating : AnswerInput
{
    private static readonly string[] Emojis = { "😠", "😞", "😐", "😊", "😄" };

    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex gap-2");
        for (var level = 1; level <= Emojis.Length; level++)
        {
            var value = level.ToString();
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "class", answerValue == value ? "btn btn-primary fs-3" : "btn btn-outline-secondary fs-3");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create(this, () => UpdateState(value)));
            builder.AddContent(6, Emojis[level - 1]);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
