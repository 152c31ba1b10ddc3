using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace RateMyService.Pages;

/// <summary>
/// A file picker; the name of the file chosen is the answer.
/// </summary>
public class File : AnswerInput
{
    protected override void BuildInput(RenderTreeBuilder builder)
    {
        builder.OpenComponent<InputFile>(0);
        builder.AddAttribute(1, "class", "form-control");
        builder.AddAttribute(2, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, e => UpdateState(e.File.Name)));
        builder.CloseComponent();
    }
}
