/*
 * Renders a labelled, required three-row textarea for one question and keeps its text in the
 * shared SurveyConfigState answer list. Each edit stores the text in answerValue and calls
 * UpdateState. UpdateState looks up the answer keyed by both QuestionId and ResponseID. It adds a
 * new Answer if none exists, otherwise it overwrites and resubmits the existing one, then logs the
 * whole list to the browser console.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Linq;

namespace RateMyService.Pages
{
    public class Paragraph : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-3");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "for", "exampleFormControlTextarea1");
            builder.AddAttribute(4, "class", "form-label");
            builder.AddContent(5, Description);
            builder.CloseElement();
            builder.OpenElement(6, "textarea");
            builder.AddAttribute(7, "class", "form-control");
            // The oninput binder below updates the state on every change, typed, pasted or
            // autofilled; the keyup handler sends the same text again.
            builder.AddAttribute(8, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, UpdateState));
            builder.AddAttribute(9, "rows", "3");
            builder.AddAttribute(10, "required");
            // The value attribute, the oninput binder and SetUpdatesAttributeName together form
            // two-way binding. Naming "value" as the updated attribute keeps a re-render from
            // overwriting text the user is still typing.
            builder.AddAttribute(11, "value", BindConverter.FormatValue(answerValue));
            builder.AddAttribute(12, "oninput", EventCallback.Factory.CreateBinder(this, async value => { answerValue = value; await UpdateState(); }, answerValue));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
        }

        [Parameter]
        public string Description { get; set; }

        [Parameter]
        public Guid ResponseID { get; set; }

        [Parameter]
        public Guid QuestionId { get; set; }

        public string answerValue { get; set; }

        [Inject]
        IJSRuntime jsRuntime { get; set; }

        [Inject]
        private SurveyConfigState StateContainer { get; set; }

        public async Task UpdateState()
        {
            // Matching on both ids keeps the same question's answers separate across responses. If
            // duplicates exist, only the first is changed.
            var answer = StateContainer.GetAnswers().Where(a => a.QuestionID == QuestionId && a.ResponseID == ResponseID).FirstOrDefault();
            if (answer == null)
            {
                StateContainer.AddAnswer(new Answer() { AnswerValue = answerValue, QuestionID = QuestionId, ResponseID = ResponseID });// adding new answers
            }
            else
            {
                Console.WriteLine(answer.AnswerValue);
                // The found Answer is changed in place before UpdateAnswer is called with that
                // same object.
                answer.AnswerValue = answerValue;
                StateContainer.UpdateAnswer(answer);//updating existing answer
            }
            await jsRuntime.InvokeAsync<string>("console.log", StateContainer.GetAnswers());
        }
    }
}
