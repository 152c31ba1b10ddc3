/*
 * Renders a feedback survey page as a Blazor component whose render tree is built in code, and
 * posts the visitor's answers. On initialization it builds four fixed questions, wraps them in a
 * Survey keyed by the route Id, sorts them by Order, and subscribes to the injected state
 * container so that any change there re-renders the page. BuildRenderTree reads that survey, so it
 * depends on initialization having run, and it draws one child question component per question
 * plus a submit button. On submit, HandleSubmit reads the answers held in the state container and
 * posts them one by one, then StartTimerAsync closes the window. Dispose removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace RateMyService.Pages
{
    /// <summary>
    /// The surveyUpdate route supplies EditState and leaves ResponseId as Guid.Empty, while both
    /// feedback routes supply ResponseId; that difference chooses the header greeting and the body
    /// branch below. Because of the guid constraints, a URL with a non-GUID Id or ResponseId
    /// matches none of these routes.
    /// </summary>
    [Route("/surveyUpdate/{Id:guid}/{EditState}")]
    [Route("/feedback/{Id:guid}/{ResponseId:guid}/{FirstName}/{LastName}")]
	[Route("/feedback/{Id:guid}/{ResponseId:guid}/{FirstName}")]

	public class SurveyConfigView : ComponentBase, IDisposable
    {

        [Parameter]
        public Guid Id { get; set; }
        [Parameter]
        public string EditState { get; set; }
        [Parameter]
        public string FirstName { get; set; }
        /// <summary>
        /// Defaults to an empty string so the greeting still renders when the shorter feedback
        /// route, which has no LastName segment, is used.
        /// </summary>
        [Parameter]
        public string LastName { get; set; } = "";
        /// <summary>
        /// Guid.Empty unless a feedback route matched; BuildRenderTree tests it to decide whether
        /// to show the greeting and whether to pass ResponseID to each question.
        /// </summary>
        [Parameter]
        public Guid ResponseId { get; set; }

        /// <summary>
        /// Filled in OnInitializedAsync and shared with survey.Questions until the sort replaces
        /// that list with a new ordered copy.
        /// </summary>
        List<Question> Questions;

        /// <summary>
        /// Bound to the disabled attribute of the submit button; it is set in preview mode, while a
        /// submit is running and after a successful one.
        /// </summary>
        bool Submitted = false;
        /// <summary>
        /// CSS class of the span inside the submit button; it starts null, so Blazor omits the
        /// class attribute, and it holds the spinner classes only while posting.
        /// </summary>
        string spinner;
        bool value = false;
        /// <summary>
        /// Model of the EditForm; it must be assigned before the first render because
        /// BuildRenderTree reads survey.Name and survey.Questions without a null check.
        /// </summary>
        Survey survey;


        /// <summary>
        /// The sequence numbers are fixed literals so that Blazor's diff can match frames across
        /// renders; the two body branches use separate ranges, and any change here must keep each
        /// number tied to one source position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style>\r\n    form .row \r\n    {\r\n        margin-bottom: 1em;\r\n    }\r\n</style>");
            builder.OpenComponent<EditForm>(1);
            builder.AddAttribute(2, "Model", survey);
            // OnSubmit, rather than OnValidSubmit, runs HandleSubmit on every submit without
            // EditForm validating the model first.
            builder.AddAttribute(3, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSubmit));
            // The EditContext argument passed to this fragment is not used inside it.
            builder.AddAttribute(4, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenElement(5, "div");
                formBuilder.AddAttribute(6, "class", "container");
                formBuilder.OpenElement(7, "div");
                formBuilder.AddAttribute(8, "class", "row");
                // Empty columns on either side of the col-md-9 column centre the content on medium
                // and larger screens.
                formBuilder.AddMarkupContent(9, "<div class=\"col-md\"></div>");
                formBuilder.OpenElement(10, "div");
                formBuilder.AddAttribute(11, "class", "col-md-9 p-0");

                formBuilder.OpenComponent<RadzenStack>(12);
                formBuilder.AddAttribute(13, "AlignItems", AlignItems.Center);
                formBuilder.AddAttribute(14, "Class", "rz-mx-auto rz-my-12");
                formBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(stackBuilder =>
                {
                    stackBuilder.OpenComponent<RadzenImage>(16);
                    stackBuilder.AddAttribute(17, "Path", "./brand-logo.png");
                    stackBuilder.AddAttribute(18, "Style", "width: 10rem;");
                    stackBuilder.CloseComponent();
                }));
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<RadzenCard>(20);
                formBuilder.AddAttribute(21, "Class", "rz-my-12 rz-my-4 rz-shadow-1");
                formBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenElement(23, "h4");
                    headerBuilder.AddAttribute(24, "class", "mb-1 me-lg-5 pb-2");
                    headerBuilder.AddContent(25, survey.Name);
                    headerBuilder.CloseElement();
                    // Shown only for the feedback routes; with the route that has only FirstName,
                    // the name is followed by a space and the empty LastName.
                    if (ResponseId != Guid.Empty)
                    {
                        headerBuilder.OpenElement(26, "h5");
                        headerBuilder.AddAttribute(27, "class", "card-title");
                        headerBuilder.AddContent(28, " Hello ");
                        headerBuilder.AddContent(29, FirstName);
                        headerBuilder.AddContent(30, " ");
                        headerBuilder.AddContent(31, LastName);
                        headerBuilder.CloseElement();
                    }
                    headerBuilder.AddMarkupContent(32, "<p class=\"mb-1\">Thank you for visiting Lorsavia. Please help us to improve our services and your future experience</p>");
                }));
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<RadzenCard>(34);
                formBuilder.AddAttribute(35, "Class", "rz-my-12 rz-shadow-1");
                formBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(bodyBuilder =>
                {
                    // This branch and the next are mutually exclusive; they differ only in passing
                    // ResponseID to each question and in centring the button column.
                    if (ResponseId != Guid.Empty)
                    {
                        bodyBuilder.OpenElement(37, "div");
                        bodyBuilder.AddAttribute(38, "class", "card-body");
                        // Questions render in the order set by the sort in OnInitializedAsync;
                        // each item needs a non-null QuestionType because its Type is read below.
                        foreach (var question in survey.Questions)
                        {
                            // The global-qualified name selects the page component, not the nested
                            // Question data class that the bare name resolves to inside this
                            // class.
                            bodyBuilder.OpenComponent<global::RateMyService.Pages.Question>(39);
                            bodyBuilder.AddAttribute(40, "QuestionID", question.QuestionID);
                            bodyBuilder.AddAttribute(41, "QuestionText", question.QuestionText);
                            bodyBuilder.AddAttribute(42, "IsMandatory", question.IsMandatory);
                            bodyBuilder.AddAttribute(43, "Order", question.Order);
                            bodyBuilder.AddAttribute(44, "Required", question.Required);
                            // Only the Type string is passed, so the child component receives no
                            // QuestionTypeId and no options.
                            bodyBuilder.AddAttribute(45, "QuestionType", question.QuestionType.Type);
                            bodyBuilder.AddAttribute(46, "ResponseID", ResponseId);
                            bodyBuilder.CloseComponent();
                        }
                        bodyBuilder.OpenElement(47, "div");
                        bodyBuilder.AddAttribute(48, "class", "row");
                        bodyBuilder.AddMarkupContent(49, "<div class=\"col-4\"></div>");
                        bodyBuilder.OpenElement(50, "div");
                        bodyBuilder.AddAttribute(51, "class", "col-4");
                        bodyBuilder.OpenElement(52, "button");
                        bodyBuilder.AddAttribute(53, "class", "btn btn-primary");
                        bodyBuilder.AddAttribute(54, "type", "submit");
                        // Blazor leaves out a boolean attribute whose value is false, so the
                        // button is enabled only while Submitted is false.
                        bodyBuilder.AddAttribute(55, "disabled", Submitted);
                        bodyBuilder.OpenElement(56, "span");
                        bodyBuilder.AddAttribute(57, "class", spinner);
                        bodyBuilder.AddAttribute(58, "role", "status");
                        bodyBuilder.AddAttribute(59, "aria-hidden", "true");
                        bodyBuilder.CloseElement();
                        bodyBuilder.AddMarkupContent(60, "\r\n                                            Submit Form\r\n                                        ");
                        bodyBuilder.CloseElement();
                        bodyBuilder.CloseElement();
                        bodyBuilder.AddMarkupContent(61, "<div class=\"col-4\"></div>");
                        bodyBuilder.CloseElement();
                        bodyBuilder.CloseElement();
                    }
                    // Taken for the surveyUpdate route, where no ResponseID is supplied to the
                    // question components.
                    if (ResponseId == Guid.Empty)
                    {
                        bodyBuilder.OpenElement(62, "div");
                        bodyBuilder.AddAttribute(63, "class", "card-body");
                        foreach (var question in survey.Questions)
                        {
                            bodyBuilder.OpenComponent<global::RateMyService.Pages.Question>(64);
                            bodyBuilder.AddAttribute(65, "QuestionID", question.QuestionID);
                            bodyBuilder.AddAttribute(66, "QuestionText", question.QuestionText);
                            bodyBuilder.AddAttribute(67, "IsMandatory", question.IsMandatory);
                            bodyBuilder.AddAttribute(68, "Order", question.Order);
                            bodyBuilder.AddAttribute(69, "Required", question.Required);
                            bodyBuilder.AddAttribute(70, "QuestionType", question.QuestionType.Type);
                            bodyBuilder.CloseComponent();
                        }
                        bodyBuilder.OpenElement(71, "div");
                        bodyBuilder.AddAttribute(72, "class", "row");
                        bodyBuilder.AddMarkupContent(73, "<div class=\"col-4\"></div>");
                        bodyBuilder.OpenElement(74, "div");
                        bodyBuilder.AddAttribute(75, "class", "col-4 text-center");
                        bodyBuilder.OpenElement(76, "button");
                        bodyBuilder.AddAttribute(77, "class", "btn btn-primary");
                        bodyBuilder.AddAttribute(78, "type", "submit");
                        bodyBuilder.AddAttribute(79, "disabled", Submitted);
                        bodyBuilder.OpenElement(80, "span");
                        bodyBuilder.AddAttribute(81, "class", spinner);
                        bodyBuilder.AddAttribute(82, "role", "status");
                        bodyBuilder.AddAttribute(83, "aria-hidden", "true");
                        bodyBuilder.CloseElement();
                        bodyBuilder.AddMarkupContent(84, "\r\n                                            Submit Form\r\n                                        ");
                        bodyBuilder.CloseElement();
                        bodyBuilder.CloseElement();
                        bodyBuilder.AddMarkupContent(85, "<div class=\"col-4\"></div>");
                        bodyBuilder.CloseElement();
                        bodyBuilder.CloseElement();
                    }
                }));
                formBuilder.CloseComponent();

                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(86, "<div class=\"col\"></div>");
                formBuilder.CloseElement();
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();
            // Static footer placed after the form, outside the EditForm.
            builder.AddMarkupContent(88, "<div class=\"row\"><div class=\"col-12 text-center\"><h6 class=\"display-6\"></h6>Copyright © 2023 — Lorsavia</div></div>");
        }

        /// <summary>
        /// No await occurs here, so the method completes before the first render and survey is
        /// ready when BuildRenderTree first runs.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The QuestionType strings are passed unchanged to the child component, and the fixed
            // QuestionID values give the same question identities on every page load.
            Questions = new ()  {
                new (){ 
                    IsMandatory= true,
                    QuestionID= Guid.Parse("94623af8-ae8f-4eb8-b0e6-1a9faa249b61"),
                    QuestionText= "Which Lorsavia Shop did you visit?",
                    QuestionType= new () { Type= "singlesentence" },
                    Required= true,
                    Order= 1
                },
                new (){ 
                    IsMandatory= true,
                    QuestionID= Guid.Parse("d097e492-576c-4882-b1a7-052232037fce"),
                    QuestionText= "How satisfied are you with the service you have just received from Lorsavia?",
                    QuestionType= new () { Type= "emojirating" },
                    Required= true,
                    Order= 2
                },
                new (){ 
                    IsMandatory= true,
                    QuestionID= Guid.Parse("dac470bd-6daf-4483-8819-bc40deec96ca"),
                    QuestionText= "On a scale of 0 to 10, how likely would you recommend Lorsavia brand to family and friends?",
                    QuestionType= new () { Type= "rating" },
                    Required= true,
                    Order= 3
                },
                new (){ 
                    IsMandatory= true,
                    QuestionText= "Insert comments or reasons for selected score",
                    QuestionID= Guid.Parse("df953f36-6a5c-4286-987c-698c3c0351f5"),
                    QuestionType= new () { Type= "paragragh"},
                    Required= true,
                    Order= 4
                },
            };

            // SurveyID comes from the route Id, while Name and the questions are fixed here
            // regardless of that Id.
            survey = new Survey()
            {
                Questions = Questions,
                SurveyID = Id,
                Name = "Rate My Service"
            };
            // String equality is ordinal and case-sensitive, so only the exact value Preview
            // disables submitting; the questions and buttons still render.
            if (EditState== "Preview")
            {

                Submitted= true;
            }
            // OrderBy is stable, so questions that share an Order keep their list order; with the
            // Orders 1 to 4 written above, the sequence is unchanged.
            survey.Questions = survey.Questions.OrderBy(e => e.Order).ToList();
            // Any OnChange raised by the shared state re-renders this page; Dispose must remove
            // this same handler.
            StateContainer.OnChange += StateHasChanged;
        }

        /// <summary>
        /// Data model for a survey; this page sets only Questions, SurveyID and Name and leaves the
        /// other members at their defaults.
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
            public List<Question> Questions { get; set; }
            public SurveyStatus SurveyStatus   { get; set; }
            public string SurveyType   { get; set; }
        }

        public class SurveyStatus
        {
            public Guid SurveyStatusID   { get; set; }
            public string Status   { get; set; }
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
        /// Question data used to fill the attributes of each rendered question component.
        /// </summary>
        public class Question
        {
            public Guid QuestionID { get; set; }
            public string QuestionText { get; set; }
            public bool IsMandatory { get; set; }
            public Guid QuestionTypeId { get; set; }

            public QuestionType QuestionType { get; set; }

            public int Order { get; set; }
            public bool Required { get; set; }

            /// <summary>
            /// Null for every question built here, since none of them sets it.
            /// </summary>
            public List<Option> QuestionOptions { get; set; }
        }


        public class QuestionType
        {
            public Guid Id { get; set; }
            public string Type { get; set; }
        }

        [Inject]
        private IJSRuntime js { get; set; }
        [Inject]
        private NotificationService NotificationService { get; set; }
        /// <summary>
        /// Shared state that holds the answers HandleSubmit posts and raises the OnChange event
        /// this page subscribes to.
        /// </summary>
        [Inject]
        private SurveyConfigState StateContainer { get; set; }
        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// The steps are: disable the button and show the spinner, post every collected answer one
        /// at a time, then confirm to the user and close the window; a failed post is reported
        /// instead and enables the button again.
        /// </summary>
        async Task HandleSubmit()
        {
            // Set before any await so that the render Blazor performs at the first await shows the
            // disabled button and the spinner.
            Submitted = true;
            spinner = "spinner-border spinner-border-sm";
            // If the state holds no answers, the loop is skipped and the success message still
            // shows.
            var answers = StateContainer.GetAnswers();
            try
            {
                foreach (var answer in answers)
                {
                    var postItem = new Answer()
                    {
                        AnswerValue = answer.AnswerValue,
                        QuestionID = answer.QuestionID,
                        ResponseID= answer.ResponseID
                    };
                    // Each answer is sent as its own request and awaited in turn, so the requests go
                    // out in the order the state returns them; the first that fails stops the submit.
                    (await Http.PostAsJsonAsync("https://forms.example/FormsApiGateway/Answer", postItem)).EnsureSuccessStatusCode();
                }
            }
            catch (Exception)
            {
                // The form stays open and can be sent again.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Your feedback could not be sent", Duration = 4000 });
                Submitted = false;
                spinner = string.Empty;
                return;
            }
            // Submitted stays true after success, so the button remains disabled until the window
            // closes.
            NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Success, Summary = "successful", Detail = "Thank you for your feedback", Duration = 4000 });
            spinner = string.Empty;
            IsSubmitted= true;
            StartTimerAsync();

        }

        /// <summary>
        /// Declared async void, so HandleSubmit returns without waiting for the delay or the close
        /// call.
        /// </summary>
        public async void StartTimerAsync()
        {
            // Renders at once so the cleared spinner is visible during the two-second wait.
            StateHasChanged();
            await Task.Delay(2000);
            // The call's result is discarded, so the method ends without waiting for the browser.
            _ = js.InvokeVoidAsync("window.close");

        }

        /// <summary>
        /// Payload for one posted answer; PostAsJsonAsync serializes it with the web defaults,
        /// which use camelCase property names.
        /// </summary>
        public class Answer
        {
            public string AnswerValue { get; set; }
            public Guid QuestionID { get; set; }
            public Guid ResponseID { get; set; }
        }

        void Cancel()
        {
        }
        public bool IsSubmitted = false;
        private bool showAlert;

        /// <summary>
        /// Blazor calls this when the component is removed, because it implements IDisposable;
        /// removing the handler stops the state container from calling StateHasChanged on a removed
        /// component.
        /// </summary>
        public void Dispose()
        {
            StateContainer.OnChange -= StateHasChanged;
        }
    }
}
