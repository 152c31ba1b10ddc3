/*
 * Lists surveys for the consultant whose AgentId is in the route, below a centred logo, using the
 * same gateway call and the same SurveyConfig child as the admin list. The GET runs in
 * OnInitializedAsync, and until it completes Surveys is null and the middle column shows a
 * spinner. After that, each survey becomes one SurveyConfig that also receives User set to
 * consultant and the route's AgentId.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;
using System.Net.Http.Json;

namespace RateMyService.Pages;
/// <summary>
/// The guid constraint keeps the route from matching unless the segment parses as a Guid, so
/// AgentId is set whenever this page is shown.
/// </summary>
[Route("/consulting/{AgentId:guid}")]
public class Consultant : ComponentBase
{
    [Parameter]
    public Guid? AgentId { get; set; }
    [Inject]
    private HttpClient Http { get; set; } = default!;
    [Inject]
    private NavigationManager Navigation { get; set; } = default!;
    private Survey[]? Surveys;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");
        builder.OpenComponent<RadzenStack>(2);
        builder.AddAttribute(3, "AlignItems", AlignItems.Center);
        builder.AddAttribute(4, "Class", "rz-mx-auto rz-my-12");
        // RadzenStack takes its children as a RenderFragment; the lambda writes into its own
        // builder, so its sequence numbers only need to be unique inside it.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<RadzenImage>(6);
            stack.AddAttribute(7, "Path", "./etl-logo.png");
            stack.AddAttribute(8, "Style", "width: 10rem;");
            stack.CloseComponent();
        }));
        builder.CloseComponent();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "row m-5");
        // Empty side columns flank the col-6 content so the list sits centred on wide screens.
        builder.AddMarkupContent(11, "<div class=\"col\"></div>");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col-6");
        if (Surveys == null)
        {
            builder.AddMarkupContent(14, "<div class=\"text-center mt-5\"><div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div>");
        }
        else
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "row");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "list-group");
            foreach (var survey in Surveys)
            {
                builder.OpenComponent<RateMyService.Pages.SurveyConfig>(19);
                builder.AddAttribute(20, "name", survey.Name);
                builder.AddAttribute(21, "SurveyID", survey.SurveyID);
                builder.AddAttribute(22, "CreationTime", survey.CreationDate);
                builder.AddAttribute(23, "StartDate", survey.StartDate);
                builder.AddAttribute(24, "EndDate", survey.EndDate);
                builder.AddAttribute(25, "description", survey.Description);
                // As in the admin list, each survey needs a non-null SurveyStatus and SurveyConfig
                // or rendering throws a NullReferenceException.
                builder.AddAttribute(26, "Status", survey.SurveyStatus!.Status);
                builder.AddAttribute(27, "Type", survey.SurveyConfig!.SurveyType);
                builder.AddAttribute(28, "User", "consultant");
                // The nullable Guid from the route is passed unchanged to every SurveyConfig.
                builder.AddAttribute(29, "AgentId", AgentId);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(30, "<div class=\"col\"></div>");
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        Surveys = await Http.GetFromJsonAsync<Survey[]>("https://forms.northwind.example/FormsApiGateway/survey");
    }

    public class Survey
    {
        public Guid SurveyID { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime CreationDate { get; set; }
        public SurveyConfig? SurveyConfig { get; set; }
        public SurveyStatus? SurveyStatus { get; set; }
    }
    public class SurveyConfig
    {
        public int SurveyType { get; set; }
    }
    public class SurveyStatus
    {
        public string Status { get; set; } = string.Empty;
    }
}
