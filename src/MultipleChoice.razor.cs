/*
 * Renders a question's description and one radio button per option, storing the chosen option as
 * the single answer for its question and response in the shared survey state. When the option list
 * is null nothing renders, not even the description. Each change sets answerValue, which also
 * drives the checked attribute on the next render, and then calls UpdateState. UpdateState adds an
 * answer the first time and replaces its value afterwards.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RateMyService.Pages;

public class MultipleChoice  : ComponentBase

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
    /// Starts null, so no radio is checked until the user picks one.
    /// </summary>
    public string answerValue { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (QuestionOptions != null)
        {
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, "class", "mb-1");
            builder.AddContent(2, Description);
            builder.CloseElement();

            foreach (var option in QuestionOptions)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "form-check");

                builder.OpenElement(5, "input");
                builder.AddAttribute(6, "class", "form-check-input");
                builder.AddAttribute(7, "type", "radio");
                builder.AddAttribute(8, "value", option.Value);
                // Marks the radio matching the last choice; it is compared with the option's
                // value, not its id.
                builder.AddAttribute(9, "checked", answerValue == option.Value);
                // The handler takes no event data; the value comes from the option captured for
                // this radio.
                builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () =>
                {
                    answerValue = option.Value;
                    UpdateState();
                }));
                // Added with no value, this becomes a bare boolean attribute, so the browser
                // blocks form submission until one radio in the group is picked.
                builder.AddAttribute(11, "required");
                // One name for the question's radios makes them one group: one choice, required once.
                builder.AddAttribute(12, "name", QuestionId.ToString());
                // The option's id ties this input to the label's for attribute below, so clicking
                // the text selects the radio.
                builder.AddAttribute(17, "id", option.Id.ToString());
                builder.CloseElement();

                builder.OpenElement(13, "label");
                builder.AddAttribute(14, "class", "form-check-label");
                builder.AddAttribute(15, "for", option.Id.ToString());
                builder.AddContent(16, option.Value.ToString());
                builder.CloseElement();

                builder.CloseElement();
            }
        }
    }

    public async Task UpdateState()
    {
        // Looks up the existing answer for this question and response; the first match is used.
        Answer a = StateContainer.GetAnswers().Where(a => a.QuestionID == QuestionId && a.ResponseID == ResponseID).FirstOrDefault();
        if (a == null)
        {
            StateContainer.AddAnswer(new Answer { AnswerValue = answerValue, QuestionID = QuestionId, ResponseID= ResponseID });

        }
        else
        {
            Console.WriteLine(a.AnswerValue);
            // Unlike the checkbox version, the new choice simply overwrites the old one.
            a.AnswerValue = answerValue;
            StateContainer.UpdateAnswer(a);

        }
        // Writes the full answer list to the browser console through JS interop.
        await jsRuntime.InvokeAsync<string>("console.log", StateContainer.GetAnswers());
    }
}
