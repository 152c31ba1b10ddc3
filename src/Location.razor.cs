using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RateMyService.Pages;

/// <summary>
/// A place, typed by the respondent; each keystroke keeps the current text as the answer.
/// </summary>
public class Location : AnswerInput
{
    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "class", "form-control");
        builder.AddAttribute(2, "type", "text");
        builder.AddAttribute(3, "autocomplete", "off");
        builder.AddAttribute(4, "value", answerValue);
        builder.AddAttribute(5, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => UpdateState(e.Value?.ToString())));
        builder.CloseElement();
    }
}
