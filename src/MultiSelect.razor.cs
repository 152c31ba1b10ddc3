/*
 * Renders a question's description and one checkbox per option, keeping the checked options as one
 * comma-separated answer in the shared survey state, keyed by question and response. Each checkbox
 * change sets answerValue to that option and calls UpdateState. The first time, UpdateState adds
 * an answer; after that it toggles the option in the stored string by appending it and keeping
 * only values that occur an odd number of times. The checkboxes carry no checked attribute, so
 * their ticks live only in the browser.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RateMyService.Pages;

public class MultiSelect  : ComponentBase

{

    [Inject]
    private IJSRuntime jsRuntime { get; set; }
    [Inject]
    private SurveyConfigState StateContainer { get; set; }

    [Parameter]
    public string Description { get; set; }

    [Parameter]
    public Guid ResponseID { get; set; }

    [Parameter]
    public Guid QuestionId { get; set; }

    [Parameter]
    public List<Question.Option> QuestionOptions { get; set; }

    /// <summary>
    /// Holds only the option toggled last, not the whole selection.
    /// </summary>
    public string answerValue { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "class", "mb-1");
        builder.AddContent(2, Description);
        builder.CloseElement();

        if (QuestionOptions != null)
        {
            foreach (var option in QuestionOptions)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "form-check");

                builder.OpenElement(5, "input");
                builder.AddAttribute(6, "class", "form-check-input");
                builder.AddAttribute(7, "type", "checkbox");
                builder.AddAttribute(8, "value", option.Value);
                builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) =>
                {
                    // The event's value is ignored; every change counts as a toggle of this
                    // captured option, whether it was checked or unchecked.
                    answerValue = option.Value;
                    UpdateState();
                }));
                builder.CloseElement();

                builder.OpenElement(11, "label");
                builder.AddAttribute(12, "class", "form-check-label");
                builder.AddContent(13, option.Value);
                builder.CloseElement();

                builder.CloseElement();
            }
        }
    }

    public async Task UpdateState()
    {
        // One answer per question and response pair; the first match is used.
        Answer a = StateContainer.GetAnswers().Where(a => a.QuestionID == QuestionId && a.ResponseID == ResponseID).FirstOrDefault();
        if (a == null)
        {
            // The first toggle stores the bare value, e.g. "A", with no trailing comma.
            StateContainer.AddAnswer(new Answer { AnswerValue = answerValue, QuestionID = QuestionId, ResponseID = ResponseID });

        }
        else
        {
            Console.WriteLine(a.AnswerValue);
            a.AnswerValue = a.AnswerValue + "," + answerValue;
            // Parity counting turns the append into a toggle, in first-seen order. Stored "A",
            // tick B: "A,B" gives A1 B1, so "A,B,". Untick A: "A,B,,A" (the empty entry is
            // dropped) gives A2 B1, so "B,".
            var valueCounts = a.AnswerValue.Split(',', StringSplitOptions.RemoveEmptyEntries).GroupBy(x => x).Select(x => new { Value = x.Key, Count = x.Count() });
            string value = "";
            foreach (var item in valueCounts)
            {
                if (item.Count % 2 != 0)
                {
                    value += item.Value + ",";
                }
            }
            a.AnswerValue = value;
            StateContainer.UpdateAnswer(a);

        }
        // Writes the full answer list to the browser console through JS interop.
        await jsRuntime.InvokeAsync<string>("console.log", StateContainer.GetAnswers());
    }
}
