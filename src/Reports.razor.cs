/*
 * Routable page that shows surveys inside a Radzen layout: a sidebar with a logo and static links,
 * and a body listing clickable survey entries. On initialization it subscribes StateHasChanged to
 * the shared state's OnChange and fetches all surveys and all responses. It then computes
 * per-survey response counts. Dispose removes the subscription. While Surveys is null the body
 * shows a spinner. Clicking an entry navigates to the export page for that survey.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using System.Net.Http.Json;

namespace RateMyService.Pages
{
    [Route("/Reports")]

    public class Reports : ComponentBase, IDisposable
    {
        /// <summary>
        /// Stays null until the survey fetch returns, and BuildBody uses that null to choose the
        /// spinner.
        /// </summary>
        private List<Survey> Surveys;
        private List<Response> Responses;
        public class Response
        {
            public Guid ResponseId { get; set; }
            public DateTime BeginDate { get; set; }
            public DateTime EndDate { get; set; }
            public Guid SurveyID { get; set; }
            public string AgentID { get; set; }
            public Guid RespondentID { get; set; }
        }
        public class Survey
        {
            public Guid SurveyID { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public System.DateTime StartDate { get; set; }
            public System.DateTime EndDate { get; set; }
            public System.DateTime CreationDate { get; set; }
            public SurveyConfig SurveyConfig { get; set; }
            public SurveyStatus SurveyStatus { get; set; }
            public int ActiveResponses { get; set; }
            public int CompleteResponses { get; set; }
        }

        public class SurveyConfig
        {
            public int SurveyType { get; set; }
        }

        public class SurveyStatus
        {
            /// <summary>
            /// The initializer keeps Status non-null when the JSON omits it.
            /// </summary>
            public string Status { get; set; } = string.Empty;
        }

        [Inject]
        SurveyConfigState StateContainer { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        /// <summary>
        /// The layout's child content holds two fragments. BuildSidebar and BuildBody are passed as
        /// method groups cast to RenderFragment, and each numbers its own sequences from 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenLayout>(0);
            builder.AddAttribute(1, "style", "80%");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<RadzenSidebar>(3);
                layout.AddAttribute(4, "class", "rz-shadow-1");
                layout.AddAttribute(5, "ChildContent", (RenderFragment)BuildSidebar);
                layout.CloseComponent();
                layout.OpenComponent<RadzenBody>(6);
                layout.AddAttribute(7, "ChildContent", (RenderFragment)BuildBody);
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildSidebar(RenderTreeBuilder sidebar)
        {
            sidebar.OpenComponent<RadzenStack>(0);
            sidebar.AddAttribute(1, "AlignItems", AlignItems.Center);
            sidebar.AddAttribute(2, "Class", "rz-mx-auto rz-my-12");
            sidebar.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenImage>(4);
                stack.AddAttribute(5, "Path", "./company-logo.png");
                stack.AddAttribute(6, "Style", "width: 10rem;");
                stack.CloseComponent();
            }));
            sidebar.CloseComponent();
            // The panel menu holds fixed markup links to home, reports and admin logout.
            sidebar.OpenComponent<RadzenPanelMenu>(7);
            sidebar.AddAttribute(8, "ChildContent", (RenderFragment)(menu =>
                menu.AddMarkupContent(9, "<div class=\"list-group\"><a href=\"/\" class=\"list-group-item list-group-item-action\">\r\n                    Home\r\n                </a>\r\n                <a href=\"/Reports\" class=\"list-group-item list-group-item-action\">\r\n                    Reports\r\n                </a>\r\n                <a href=\"/login/admin\" class=\"list-group-item list-group-item-action\">Log Out</a></div>")));
            sidebar.CloseComponent();
        }

        private void BuildBody(RenderTreeBuilder body)
        {
            body.OpenElement(0, "div");
            body.AddAttribute(1, "class", "container");
            // Blazor renders once at the first incomplete await in OnInitializedAsync, which shows
            // the spinner. The list only appears on the render after the whole method finishes, or
            // earlier if OnChange fires.
            if (Surveys == null)
            {
                body.AddMarkupContent(2, "<div class=\"text-center mt-5\"><div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div>");
            }
            else
            {
                body.OpenElement(3, "div");
                body.AddAttribute(4, "class", "container");
                body.OpenElement(5, "div");
                body.AddAttribute(6, "class", "row");
                body.OpenElement(7, "div");
                body.AddAttribute(8, "class", "col-sm-12");
                body.OpenElement(9, "ol");
                body.AddAttribute(10, "class", "list-group");
                // Entries appear in the order the API returned them.
                foreach (var survey in Surveys)
                {
                    body.OpenElement(11, "li");
                    body.AddAttribute(12, "class", "list-group-item list-group-item-action d-flex justify-content-between align-items-start  mb-3");
                    // Each foreach iteration has its own survey variable, so every entry's click
                    // handler navigates with that entry's name and id.
                    body.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToViewSurvey(survey.Name, survey.SurveyID)));
                    body.OpenElement(14, "div");
                    body.AddAttribute(15, "class", "ms-2 me-auto");
                    body.OpenElement(16, "div");
                    body.AddAttribute(17, "class", "fw-bold");
                    body.AddContent(18, survey.Name);
                    body.CloseElement();
                    body.AddContent(19, survey.Description);
                    body.CloseElement();
                    body.CloseElement();
                }
                body.CloseElement();
                body.CloseElement();
                body.CloseElement();
                body.CloseElement();
            }
            body.CloseElement();
            body.AddMarkupContent(20, "<div class=\"row\"><div class=\"col-12 text-center\"><h6 class=\"display-6\"></h6>Copyright © 2023 — Sample Networks</div></div>");
        }

        /// <summary>
        /// The survey name is encoded into one path segment, so a "/", "?" or "#" in it stays part
        /// of the name.
        /// </summary>
        private void NavigateToViewSurvey(string name,Guid surveyId)
        {
            // For example, a survey named "Q1 Feedback" becomes "Q1%20Feedback", followed by the
            // id in hyphenated Guid form.
            Navigation.NavigateTo($"/ExportResponses/{Uri.EscapeDataString(name)}/{surveyId.ToString()}");
        }
        
    protected override async Task OnInitializedAsync()
        {
            // Subscribing before the awaits lets state changes during loading trigger a re-render.
            // Dispose must remove this handler so the shared container stops calling a discarded
            // page.
            StateContainer.OnChange += StateHasChanged;
            Surveys =
                await Http.GetFromJsonAsync<List<Survey>>("https://applications.example/FormsApiGateway/survey");
            Responses =
                await Http.GetFromJsonAsync<List<Response>>("https://applications.example/FormsApiGateway/response");
            // Worked example: a survey with three matching responses, one of them with an empty
            // RespondentID, gets ActiveResponses 3 and CompleteResponses 2.
            foreach (var survey in Surveys)
            {
                survey.ActiveResponses = Responses.Where(d => d.SurveyID == survey.SurveyID).ToList().Count;
                var surveyResponses = Responses.Where(r => r.SurveyID == survey.SurveyID).ToList();
                survey.CompleteResponses = surveyResponses.Where(a => a.RespondentID != Guid.Empty)
                    .ToList().Count;
            }

        }
        /// <summary>
        /// Unsubscribes the same method group that OnInitializedAsync added.
        /// </summary>
        public void Dispose() => StateContainer.OnChange -= StateHasChanged;

    }
}
