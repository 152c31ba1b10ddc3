/*
 * Lists each survey from the gateway as a SurveyConfig component, with a spinner shown until the
 * data arrives. OnInitializedAsync fills Surveys with one GET. Blazor renders once while that call
 * is pending, when Surveys is still null, and again after it completes. The nested classes are
 * only the JSON shapes the GET reads into.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http.Json;

namespace RateMyService.Pages;

[Route("/")]
public class Admin : ComponentBase
{
    [Inject]
    private SurveyConfigState StateContainer { get; set; } = default!;
    [Inject]
    private HttpClient Http { get; set; } = default!;
    private Survey[]? Surveys;

    /// <summary>
    /// Sequence numbers are fixed literals per call site so the renderer's diff can match nodes
    /// between renders; the loop reuses 11 to 19 for every survey, which is how repeated content is
    /// written.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-12");
        // Null means the GET has not finished or the API returned JSON null; an empty array skips
        // the spinner and renders an empty list.
        if (Surveys == null)
        {
            builder.AddMarkupContent(6, "<div class=\"text-center mt-5\"><div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div>");
        }
        else
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-12");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "list-group ");
            foreach (var survey in Surveys)
            {
                builder.OpenComponent<RateMyService.Pages.SurveyConfig>(11);
                builder.AddAttribute(12, "name", survey.Name);
                builder.AddAttribute(13, "SurveyID", survey.SurveyID);
                builder.AddAttribute(14, "CreationTime", survey.CreationDate);
                builder.AddAttribute(15, "StartDate", survey.StartDate);
                builder.AddAttribute(16, "EndDate", survey.EndDate);
                builder.AddAttribute(17, "description", survey.Description);
                // The null-forgiving operators make it a precondition that each survey carries
                // both SurveyStatus and SurveyConfig, or rendering throws.
                builder.AddAttribute(18, "Status", survey.SurveyStatus!.Status);
                builder.AddAttribute(19, "Type", survey.SurveyConfig!.SurveyType);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(20, "<div class=\"row\"><div class=\"col-12 text-center\"><h6 class=\"display-6\"></h6>Copyright © 2023 — Northwind Mobile</div></div>");
    }

    protected override async Task OnInitializedAsync()
    {
        // Runs once per component instance; its completion triggers the render that shows the
        // list.
        Surveys = await Http.GetFromJsonAsync<Survey[]>("https://forms.northwind.example/FormsApiGateway/survey");
    }

    /// <summary>
    /// System.Net.Http.Json matches property names case-insensitively, so only the names, not their
    /// casing, must agree with the API.
    /// </summary>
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
