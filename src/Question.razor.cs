/*
 * Picks the answer component for a question from the QuestionType string and passes it the
 * question id, text and response id. Multiple choice and multiselect components also get the
 * option list. On initialization the question is fetched over HTTP by QuestionID, and its options
 * are kept. The first render happens at the await, while questionInput is still the empty
 * placeholder. At that point choice components receive null options; they re-render with the
 * fetched list once the request completes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http.Json;

namespace RateMyService.Pages
{

    public class Question : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col");
            // Comparisons are exact and case-sensitive, and the strings are distinct, so at most
            // one branch adds a component. An unmatched type leaves the column empty.
            if (QuestionType == "singlesentence")
                AddQuestionComponent<SingleSentence>(builder, 10);
            if (QuestionType == "emojirating")
                AddQuestionComponent<EmojiRating>(builder, 20);
            if (QuestionType == "paragragh")
                AddQuestionComponent<Paragraph>(builder, 30);
            if (QuestionType == "multiplechoice")
                AddQuestionComponent<MultipleChoice>(builder, 40, true);
            if (QuestionType == "multiselect")
                AddQuestionComponent<MultiSelect>(builder, 50, true);
            if (QuestionType == "location")
                AddQuestionComponent<Location>(builder, 60);
            if (QuestionType == "file")
                AddQuestionComponent<File>(builder, 70);
            if (QuestionType == "date")
                AddQuestionComponent<Date>(builder, 80);
            if (QuestionType == "rating")
                AddQuestionComponent<Rating>(builder, 90);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(100, "<div class=\"row\"><div class=\"col-md-10\"></div></div>");
        }

        /// <summary>
        /// Each branch gets its own base sequence, spaced by 10, and the attributes use offsets +1
        /// to +4. For example, multiplechoice at 40 uses 41 for QuestionId, 42 for options, 43 for
        /// Description and 44 for ResponseID. Offset +2 is simply unused when withOptions is false.
        /// </summary>
        private void AddQuestionComponent<TComponent>(RenderTreeBuilder builder, int sequence, bool withOptions = false)
            where TComponent : IComponent
        {
            builder.OpenComponent<TComponent>(sequence);
            builder.AddAttribute(sequence + 1, "QuestionId", QuestionID);
            // Blazor rejects attributes a child component does not declare as parameters. So
            // options are only sent to the types flagged with withOptions.
            if (withOptions)
                builder.AddAttribute(sequence + 2, "QuestionOptions", questionInput.QuestionOptions);
            builder.AddAttribute(sequence + 3, "Description", QuestionText);
            builder.AddAttribute(sequence + 4, "ResponseID", ResponseID);
            builder.CloseComponent();
        }

        [Parameter]
        public Guid ResponseID { get; set; }

        public List<Option> questionOptions { get; set; }

        protected override async Task OnInitializedAsync()
        {
            questionOptions = new List<Option>();
            questionInput = new QuestionInput();
            // The id is appended in the Guid's default hyphenated form. The result replaces the
            // placeholder created just above.
            this.questionInput = await Http.GetFromJsonAsync<QuestionInput>("http://10.1.11.43/FormsAPI/api/question/" + QuestionID.ToString());
            // If the fetched JSON is null, the next line throws, because the fetch replaces the
            // empty QuestionInput set above.
            this.questionOptions = this.questionInput.QuestionOptions;

        }
        /// <summary>
        /// Mirrors the JSON returned for one question. Only QuestionOptions is read by this
        /// component.
        /// </summary>
        public class QuestionInput
        {
            public Guid QuestionID { get; set; }

            public string QuestionText { get; set; }

            public bool IsMandatory { get; set; }

            public Guid QuestionTypeId { get; set; }

            public int Order { get; set; }

            public bool Required { get; set; }

            public List<Option> QuestionOptions { get; set; }
        }
        /// <summary>
        /// This option shape is separate from the Option type nested in Rating, even though the
        /// members match.
        /// </summary>
        public class Option
        {
            public Guid Id { get; set; }

            public int Order { get; set; }

            public string Value { get; set; }

            public string Type { get; set; }
        }

        /// <summary>
        /// Starts null, and OnInitializedAsync sets it before the first render.
        /// </summary>
        public QuestionInput questionInput;


        [Parameter]
        public Guid QuestionID { get; set; }

        [Parameter]
        public string QuestionText { get; set; }

        [Parameter]
        public bool IsMandatory { get; set; }

        [Parameter]
        public string QuestionType { get; set; }

        [Parameter]
        public int Order { get; set; }

        [Parameter]
        public bool Required { get; set; }


        [Inject]
        private SurveyConfigState StateContainer { get; set; }

        [Inject]
        private HttpClient Http { get; set; }
    }
}
