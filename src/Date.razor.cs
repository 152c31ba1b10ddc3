/*
 * Renders a date input for one survey question and keeps the chosen date in the shared
 * SurveyConfigState as an Answer keyed by QuestionId and ResponseID. The oninput binder writes the
 * picked value into answerValue, and the onchange handler UpdateState then reads answerValue to
 * add a new answer or update the existing one.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Globalization;
using System.Linq.Expressions;

namespace RateMyService.Pages;

public class Date : ComponentBase
{
    [Parameter]
    public string? Description { get; set; }
    [Parameter]
    public Guid ResponseID{ get; set; }
    [Parameter]
    public Guid QuestionId { get; set; }
    [Inject]
    private IJSRuntime jsRuntime { get; set; } = default!;
    [Inject]
    private SurveyConfigState StateContainer { get; set; } = default!;
    /// <summary>
    /// Starts at the current date and time, so the input shows today before anything is picked;
    /// only the date part is displayed.
    /// </summary>
    public DateTime answerValue { get; set; } = DateTime.Now;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mb-3");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "for", "exampleFormControlInput1");
        builder.AddAttribute(4, "class", "form-label");
        builder.AddContent(5, Description);
        builder.CloseElement();
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "class", "form-control");
        builder.AddAttribute(8, "type", "date");
        builder.AddAttribute(9, "id", "staffPicker");
        builder.AddAttribute(10, "name", "staffPicker");
        builder.AddAttribute(11, "aria-label", "Staff Sales Detail Period");
        builder.AddAttribute(12, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, UpdateState));
        builder.AddAttribute(13, "value", BindConverter.FormatValue(answerValue, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        // Browsers dispatch input before change, so answerValue already holds the new date when
        // UpdateState runs.
        builder.AddAttribute(14, "oninput", EventCallback.Factory.CreateBinder(this, (DateTime value) => answerValue = value, answerValue, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
    }

    public async Task UpdateState()
    {
        // FirstOrDefault yields null when no answer matches both ids, so this component adds one
        // entry per pair and updates it on later changes.
        var answer= StateContainer.GetAnswers().Where(a => a.QuestionID == QuestionId && a.ResponseID == ResponseID).FirstOrDefault();

        if (answer == null)
        {
            // DateTime.ToString uses the current culture's format, so the stored text differs from
            // the input's yyyy-MM-dd format.
            StateContainer.AddAnswer(
            new Answer
            {
                AnswerValue = answerValue.ToString(),
                QuestionID = QuestionId,
                ResponseID = ResponseID,
            });
        }
        else
        {
            Console.WriteLine(answer.AnswerValue);
            
            answer.AnswerValue = answerValue.ToString();
            StateContainer.UpdateAnswer( answer );
        }
       
        await jsRuntime.InvokeAsync<string>("console.log", StateContainer.GetAnswers());
    }
}
