/*
 * Renders a labelled image and a Radzen radio list of scores 1 to 10. It stores the chosen score
 * as a string answer in the shared SurveyConfigState. ValueChanged writes the selection into
 * answerValue. A separate onclick callback on the list starts UpdateState, which logs the value
 * and then adds or updates the Answer keyed by QuestionId and ResponseID. After that it logs every
 * stored answer to the browser console.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen.Blazor;
using System.Linq;
using System.Linq.Expressions;

namespace RateMyService.Pages
{
    public class Rating : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "for", "exampleFormControlInput1");
            builder.AddAttribute(4, "class", "form-label");
            builder.AddContent(5, Description);
            builder.CloseElement();
            builder.AddMarkupContent(6, "<div class=\"row\"><div class=\"col-12\"><img src=\"./Rating.png\" class=\"card-img-top\" alt=\"...\"></div>\r\n       <div class=\"col\"></div></div>");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "rz-p-12");
            // Value, ValueChanged and ValueExpression make up the Radzen component's two-way
            // binding. ValueExpression identifies the bound member for form validation.
            builder.OpenComponent<RadzenRadioButtonList<int>>(11);
            // The task is discarded rather than awaited. The callback finishes immediately, and
            // any exception from UpdateState is not observed here.
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _ = UpdateState(); }));
            builder.AddAttribute(13, "required", true);
            // answerValue starts at 0, which matches none of the items 1 to 10. So no option
            // appears selected until the user picks one.
            builder.AddAttribute(14, "Value", answerValue);
            builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<int>(this, value => answerValue = value));
            builder.AddAttribute(16, "ValueExpression", (Expression<Func<int>>)(() => answerValue));
            builder.AddAttribute(17, "Items", (RenderFragment)(items =>
            {
                // Reusing sequences 18 to 21 on every pass is the usual pattern inside a loop. The
                // ten items differ only by their Text and Value, for example Text "7" with Value
                // 7.
                for (var score = 1; score <= 10; score++)
                {
                    items.OpenComponent<RadzenRadioButtonListItem<int>>(18);
                    items.AddAttribute(19, "Text", score.ToString());
                    items.AddAttribute(20, "class", "p-3");
                    items.AddAttribute(21, "Value", score);
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        [Parameter]
        public string Description { get; set; }

        [Parameter]
        public Guid ResponseID { get; set; }

        [Parameter]
        public Guid QuestionId { get; set; }

        [Parameter]
        public List<Option> QuestionOptions { get; set; }


        /// <summary>
        /// Stored as an int and converted with ToString when saved, so choosing 7 stores the answer
        /// "7".
        /// </summary>
        public int answerValue { get; set; }

        [Inject]
        IJSRuntime jsRuntime { get; set; }
        /// <summary>
        /// Declared as a parameter type but not read anywhere in this component. The Question
        /// component also passes no options to Rating.
        /// </summary>
        public class Option
        {
            public Guid Id { get; set; }

            public int Order { get; set; }

            public string Value { get; set; }

            public string Type { get; set; }
        }
        [Inject]
        private SurveyConfigState StateContainer { get; set; }

        public async Task UpdateState()
        {
            await jsRuntime.InvokeAsync<string>("console.log", answerValue);
            // Uses the same QuestionId plus ResponseID key as the other answer components. So one
            // response holds at most one answer added per question.
            var answer = StateContainer.GetAnswers().Where(a => a.QuestionID == QuestionId && a.ResponseID == ResponseID)
                .FirstOrDefault();
            if (answer == null)
            {
                StateContainer.AddAnswer(new Answer()
                {
                    AnswerValue = answerValue.ToString(),
                    QuestionID = QuestionId,
                    ResponseID = ResponseID
                });// adding new answers
            }
            else
            {
                Console.WriteLine(answer.AnswerValue);
                answer.AnswerValue = answerValue.ToString();
                StateContainer.UpdateAnswer(answer);//updating existing answer
            }
            await jsRuntime.InvokeAsync<string>("console.log", StateContainer.GetAnswers());
        }
    }
}
