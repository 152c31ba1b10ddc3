/*
 * Loads a survey by its route Id, fetches each question's type, and renders the survey's details
 * with one Question child component per question inside an EditForm. Either of two routes reaches
 * the page. The first carries an EditState that can show navigation links or lock the form in
 * preview. The second carries a ResponseId and Names, which add a greeting and pass the response
 * id to every question. On submit, the answers held in the injected SurveyConfigState are posted
 * one by one. The page re-renders on that state's OnChange event from initialization until
 * Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using RateMyService;
using System;
using System.Threading.Tasks;
using Radzen.Blazor;
using Radzen;

namespace RateMyService.Pages
{
    /// <summary>
    /// Only one route sets each group of parameters. Under the first route ResponseId stays
    /// Guid.Empty; under the second EditState stays null, so neither the nav links nor the preview
    /// lock apply.
    /// </summary>
    [Route("/surveyCreate/{Id:guid}/{EditState}")]
    [Route("/surveyCreate/{Id:guid}/{ResponseId:guid}/{Names}")]
    public class SurveyConfigCreate : ComponentBase, IDisposable
    {
        /// <summary>
        /// Shared state that the page both listens to, through OnChange, and reads answers from
        /// when the form is submitted.
        /// </summary>
        [Inject]
        SurveyConfigState StateContainer { get; set; }

        [Inject]
        HttpClient Http { get; set; }

        [Inject]
        NotificationService NotificationService { get; set; }

        [Parameter]
        public Guid Id { get; set; }
        [Parameter]
        public String EditState { get; set; }

        [Parameter]
        public String Names { get; set; }
        [Parameter]
        public Guid ResponseId { get; set; }

        bool showModal = false;
        /// <summary>
        /// Feeds the submit button's disabled attribute; it is true in Preview and while answers
        /// are being posted.
        /// </summary>
        bool Submitted = false;

        /// <summary>
        /// CSS class of the span inside the submit button. While it is null or empty the span shows
        /// no spinner; HandleSubmit sets it to the Bootstrap spinner classes for the length of the
        /// posting.
        /// </summary>
        string spinner;

        bool value = false;
        /// <summary>
        /// Becomes true only after every answer has been posted without error; a failed submit
        /// leaves it unchanged.
        /// </summary>
        public bool IsSubmitted = false;

        /// <summary>
        /// Null until OnInitializedAsync has fetched it; BuildRenderTree shows only a loading
        /// spinner while it is null.
        /// </summary>
        Survey survey;
        bool showAlert;

        /// <summary>
        /// The style block is emitted before the null check, so it is present on the loading render
        /// as well as the form render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style>\r\n    form .row \r\n    {\r\n        margin-bottom: 16px;\r\n    }\r\n</style>");

            if (survey == null)
            {
                builder.AddMarkupContent(1, "<div class=\"text-center mt-5\"><div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div>");
                return;
            }

            builder.OpenComponent<EditForm>(2);
            builder.AddAttribute(3, "Model", survey);
            builder.AddAttribute(4, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSubmit));
            // The lambda ignores the EditContext and hands back BuildFormContent as the fragment,
            // so the form body reads component fields directly, not the context.
            builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the Bootstrap grid of the form: a side column, the survey detail card, and a card
        /// holding the questions and the submit button. Each element has its own fixed sequence
        /// number, including those in the two alternative question branches, so Blazor can diff
        /// them apart.
        /// </summary>
        void BuildFormContent(RenderTreeBuilder form)
        {
            form.OpenElement(6, "div");
            form.AddAttribute(7, "class", "container");
            form.OpenElement(8, "div");
            form.AddAttribute(9, "class", "row");

            form.OpenElement(10, "div");
            form.AddAttribute(11, "class", "col-3");
            // With EditState "Preview" or "Edit" the side column holds static Home, Edit and
            // Delete links. Any other value, including null under the second route, leaves the
            // column empty.
            if (EditState == "Preview" || EditState == "Edit")
            {
                form.AddMarkupContent(12, "<div class=\"position-fixed m-5 ps-5\"><div class=\"nav-item\"><a class=\"nav-link active\" aria-current=\"page\" href=\"#\"><p class=\"text-dark\"> Home </p></a></div>\r\n                            <div class=\"nav-item\"><a class=\"nav-link active\" aria-current=\"page\" href=\"#\"><p class=\"text-dark\"> Edit </p></a></div>\r\n                            <div class=\"nav-item\"><a class=\"nav-link active\" aria-current=\"page\" href=\"#\"><p class=\"text-dark\"> Delete </p></a></div></div>");
            }
            form.CloseElement();

            form.AddMarkupContent(13, "\r\n              <div class=\"col-9\"></div>\r\n            <div class=\"col\"></div>\r\n                ");

            form.OpenElement(14, "div");
            form.AddAttribute(15, "class", "col-6");

            form.OpenElement(16, "div");
            form.AddAttribute(17, "class", "card shadow-sm p-5 mt-5 mb-1");
            // A non-empty ResponseId means the second route matched, so Names is available for the
            // greeting.
            if (ResponseId != Guid.Empty)
            {
                form.OpenElement(18, "h1");
                form.AddAttribute(19, "class", "display-3");
                form.AddContent(20, " Hello ");
                form.AddContent(21, Names);
                form.AddContent(22, "!");
                form.CloseElement();
            }
            form.OpenElement(23, "h5");
            form.AddAttribute(24, "class", "mb-1 me-lg-5 ");
            form.AddContent(25, survey.Name);
            form.CloseElement();
            form.AddMarkupContent(26, "\r\n                        ");
            form.OpenElement(27, "small");
            form.AddAttribute(28, "class", "text-muted");
            form.AddContent(29, survey.Status);
            form.CloseElement();
            form.AddMarkupContent(30, "\r\n                         ");
            form.OpenElement(31, "p");
            form.AddAttribute(32, "class", "mb-1");
            form.AddContent(33, survey.Description);
            form.CloseElement();
            form.AddMarkupContent(34, "\r\n                         ");
            form.OpenElement(35, "p");
            form.AddAttribute(36, "class", "mb-1");
            form.AddContent(37, "Start Date ");
            form.AddContent(38, survey.StartDate);
            form.CloseElement();
            form.AddMarkupContent(39, "\r\n                         ");
            form.OpenElement(40, "p");
            form.AddAttribute(41, "class", "mb-1");
            form.AddContent(42, "End Date ");
            form.AddContent(43, survey.EndDate);
            form.CloseElement();
            form.AddMarkupContent(44, "\r\n                         ");
            form.OpenElement(45, "p");
            form.AddAttribute(46, "class", "mb-1");
            form.AddContent(47, "Date Created ");
            form.AddContent(48, survey.CreationDate);
            form.CloseElement();
            form.AddMarkupContent(49, "\r\n                         ");
            form.OpenElement(50, "small");
            form.AddAttribute(51, "class", "text-muted");
            form.AddContent(52, survey.Type);
            form.CloseElement();
            form.CloseElement();

            form.AddMarkupContent(53, "\r\n                      ");

            form.OpenElement(54, "div");
            form.AddAttribute(55, "class", "card card shadow-sm p-5 ");
            // This branch and the next test complementary conditions, so exactly one renders. They
            // differ only in that this one passes ResponseID to each question.
            if (ResponseId != Guid.Empty)
            {
                form.OpenElement(56, "div");
                form.AddAttribute(57, "class", "card-body");
                foreach (var question in survey.Questions)
                {
                    // The global:: qualifier is needed because, inside this class, the bare name
                    // Question would resolve to the nested Question data class below.
                    form.OpenComponent<global::RateMyService.Pages.Question>(58);
                    form.AddAttribute(59, "QuestionID", question.QuestionID);
                    form.AddAttribute(60, "QuestionText", question.QuestionText);
                    form.AddAttribute(61, "IsMandatory", question.IsMandatory);
                    form.AddAttribute(62, "Order", question.Order);
                    form.AddAttribute(63, "Required", question.Required);
                    // Reads the QuestionType that OnInitializedAsync attached to each question;
                    // the survey JSON is not relied on to supply it.
                    form.AddAttribute(64, "QuestionType", question.QuestionType.Type);
                    form.AddAttribute(65, "ResponseID", ResponseId);
                    form.CloseComponent();
                }
                form.OpenElement(66, "div");
                form.AddAttribute(67, "class", "row");
                form.AddMarkupContent(68, "<div class=\"col-4\"></div>\r\n                                    ");
                form.OpenElement(69, "div");
                form.AddAttribute(70, "class", "col-4");
                form.OpenElement(71, "button");
                form.AddAttribute(72, "class", "btn btn-primary");
                form.AddAttribute(73, "type", "submit");
                // Blazor leaves out a boolean attribute when its value is false, so the button is
                // enabled whenever Submitted is false.
                form.AddAttribute(74, "disabled", Submitted);
                form.OpenElement(75, "span");
                form.AddAttribute(76, "class", spinner);
                form.AddAttribute(77, "role", "status");
                form.AddAttribute(78, "aria-hidden", "true");
                form.CloseElement();
                form.AddMarkupContent(79, "\r\n                                            Submit Form\r\n                                        ");
                form.CloseElement();
                form.CloseElement();
                form.AddMarkupContent(80, "\r\n                                    <div class=\"col-4\"></div>");
                form.CloseElement();
                form.CloseElement();
            }
            if (ResponseId == Guid.Empty)
            {
                form.OpenElement(81, "div");
                form.AddAttribute(82, "class", "card-body");
                foreach (var question in survey.Questions)
                {
                    form.OpenComponent<global::RateMyService.Pages.Question>(83);
                    form.AddAttribute(84, "QuestionID", question.QuestionID);
                    form.AddAttribute(85, "QuestionText", question.QuestionText);
                    form.AddAttribute(86, "IsMandatory", question.IsMandatory);
                    form.AddAttribute(87, "Order", question.Order);
                    form.AddAttribute(88, "Required", question.Required);
                    form.AddAttribute(89, "QuestionType", question.QuestionType.Type);
                    form.CloseComponent();
                }
                form.OpenElement(90, "div");
                form.AddAttribute(91, "class", "row");
                form.AddMarkupContent(92, "<div class=\"col-4\"></div>\r\n                                    ");
                form.OpenElement(93, "div");
                form.AddAttribute(94, "class", "col-4");
                form.OpenElement(95, "button");
                form.AddAttribute(96, "class", "btn btn-primary");
                form.AddAttribute(97, "type", "submit");
                form.AddAttribute(98, "disabled", Submitted);
                form.OpenElement(99, "span");
                form.AddAttribute(100, "class", spinner);
                form.AddAttribute(101, "role", "status");
                form.AddAttribute(102, "aria-hidden", "true");
                form.CloseElement();
                form.AddMarkupContent(103, "\r\n                                            Submit Form\r\n                                        ");
                form.CloseElement();
                form.CloseElement();
                form.AddMarkupContent(104, "\r\n                                    <div class=\"col-4\"></div>");
                form.CloseElement();
                form.CloseElement();
            }
            form.CloseElement();

            form.CloseElement();
            form.AddMarkupContent(105, "\r\n            <div class=\"col\"></div>");
            form.CloseElement();
            form.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Subscribed before any await so that state changes during loading also trigger a
            // re-render; Dispose removes the same handler.
            StateContainer.OnChange += StateHasChanged;
            
            // The loading spinner renders when this first await yields. The full form renders only
            // after the whole method completes, by which point every question has its type filled
            // in.
            survey = await Http.GetFromJsonAsync<Survey>("http://localhost:5286/api/survey/" + Id.ToString());

            // One request per question, awaited in list order, so load time grows with the
            // question count. A null Questions list throws here.
            foreach(var question in survey.Questions)
            {
               
                QuestionType questionType = await GetQuestionType(question.QuestionTypeId);
                question.QuestionType = questionType;
            }
    
            // Preview disables the submit button from the outset. HandleSubmit clears Submitted
            // again on both of its exits.
            if(EditState == "Preview")
            {                
                Submitted = true;
            }
          }       

        public void Dispose()
        {
            StateContainer.OnChange -= StateHasChanged;
        }
        /// <summary>
        /// Fetches a single question type by id from the local API and deserializes it from JSON.
        /// </summary>
        public async Task<QuestionType> GetQuestionType(Guid Id)
        {
            return await Http.GetFromJsonAsync<QuestionType>("http://localhost:5286/api/QuestionType/" + Id.ToString());
        }

        /// <summary>
        /// Sets the busy state first; the render Blazor performs at the first awaited post then
        /// shows the disabled button and the spinner.
        /// </summary>
        private async Task HandleSubmit()
        {
            Submitted = true;

            spinner = "spinner-border spinner-border-sm";

            // GetAnswers yields the outer RateMyService.Answer type. Each item is copied field by
            // field into the nested Answer class, which is the shape that gets posted.
            List<RateMyService.Answer> answers = StateContainer.GetAnswers();
            try
            {
                foreach (var answer in answers)
                {
                    Answer postItem = new Answer
                    {
                        AnswerValue = answer.AnswerValue,
                        QuestionID = answer.QuestionID,
                        ResponseID = answer.ResponseID
                    };

                    // Posts go out one at a time, in list order. The first that fails stops the
                    // submit, which is then reported and not marked as submitted.
                    (await Http.PostAsJsonAsync<Answer>("http://localhost:5286/api/Answer", postItem)).EnsureSuccessStatusCode();

                }
            }
            catch (Exception)
            {
                // The error toast stays for 4000 ms. Resetting Submitted and spinner re-enables
                // the button for a retry, and the early return keeps IsSubmitted from being set.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Your feedback could not be sent", Duration = 4000 });
                Submitted = false;
                spinner = string.Empty;
                return;
            }
            // Success path: clears the busy state and records that every answer was accepted.
            Submitted = false;
            spinner = string.Empty;
            IsSubmitted = true;

        }
      
       void Cancel()
        {

        }
        /// <summary>
        /// Data shape deserialized from the survey endpoint. The detail card shows Name, Status,
        /// Description, the three dates and Type, and the question card iterates Questions.
        /// </summary>
        public class Survey
        {
            public Guid SurveyID { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public DateTime CreationDate { get; set; }
            public string Status { get; set; }
            public string Type { get; set; }
            public SurveyConfig SurveyConfig { get; set; }
            /// <summary>
            /// Must be non-null: both OnInitializedAsync and the render loop iterate it.
            /// </summary>
            public List<Question> Questions { get; set; }
            public SurveyStatus SurveyStatus { get; set; }
            public string SurveyType { get; set; }
        }

        public class SurveyStatus
        {
            public Guid SurveyStatusID { get; set; }
            public string Status { get; set; }
        }

        public class SurveyConfig
        {
            public Guid SurveyConfigID { get; set; }
            public int SurveyType { get; set; }
        }

        public class SurveyUiConfig
        {
            public Guid SurveyUIPropertiesID { get; set; }
            public string BackgroundImage { get; set; }
            public string SurveyTitleImage { get; set; }
            public string SurveyCardShape { get; set; }
            public string SurveyDefaultColor { get; set; }
            public string SurveyFontStyle { get; set; }
            public string SurveyFontSize { get; set; }
            public string SurveyTitleFontSize { get; set; }
            public string SurveyConfig { get; set; }

        }

        public class Option
        {
            public Guid Id { get; set; }
            public int Order { get; set; }
            public string Value { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// Question data as returned inside a survey. The type is given only by its id,
        /// QuestionTypeId, until initialization resolves it.
        /// </summary>
        public class Question
        {
            public Guid QuestionID { get; set; }
            public string QuestionText { get; set; }
            public bool IsMandatory { get; set; }
            public Guid QuestionTypeId { get; set; }
            /// <summary>
            /// Set during initialization from a separate request keyed by QuestionTypeId.
            /// </summary>
            public QuestionType QuestionType { get; set; }

            public int Order { get; set; }
            public bool Required { get; set; }
            public List<Option> QuestionOptions { get; set; }
        }

        /// <summary>
        /// Result of the QuestionType endpoint; the Type string is passed to each Question
        /// component.
        /// </summary>
        public class QuestionType
        {
            public Guid Id { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// Request body sent once per answer to the Answer endpoint; it ties a value to its
        /// question and response.
        /// </summary>
        public class Answer
        {
            public string AnswerValue { get; set; }
            public Guid QuestionID { get; set; }
            public Guid ResponseID { get; set; }
        }
    }
}
