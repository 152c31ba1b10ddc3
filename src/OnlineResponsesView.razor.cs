/*
 * Renders a survey-response export page and turns the fetched answers into Excel downloads. On
 * initialization it loads all answers and agents over HTTP, attaches each answer's agent by id,
 * and keeps only answers for the route's survey id; the page shows a spinner until that finishes.
 * The filter panel binds an MSISDN string and two date-time bounds into component fields. The
 * export buttons read those fields and the answer list, build a ClosedXML workbook in memory, and
 * pass the bytes to a JavaScript download function. The nested classes are the JSON shapes the
 * gateway returns.
 */
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace RateMyService.Pages
{
    /// <summary>
    /// The guid route constraint means a URL whose last segment is not a valid Guid never reaches
    /// this component, so SurveyId is always a parsed Guid.
    /// </summary>
    [Route("/ExportResponses/{SurveyTitle}/{SurveyId:guid}")]

    public class OnlineResponsesView : ComponentBase
    {
        [Inject]
        private IJSRuntime jsRuntime { get; set; }
        [Inject]
        private SurveyConfigState StateContainer { get; set; }
        [Inject]
        private HttpClient Http { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        private RadzenDataGrid<Answer> grid;

        [Parameter]
        public string SurveyTitle { get; set; }
        [Parameter]
        public Guid SurveyId { get; set; }
        private bool isInitialized;


        /// <summary>
        /// Holds the answers for SurveyId after initialization. It is a lazy Where over the
        /// downloaded list, so each export re-runs the survey filter over all fetched answers.
        /// </summary>
        private IEnumerable<Answer> Answers;
        private IEnumerable<Response> AllResponses;
        private IEnumerable<Agent> Agents;
        /// <summary>
        /// Both bounds start at the moment the component is constructed and change only through the
        /// date pickers' ValueChanged callbacks.
        /// </summary>
        private DateTime? StartTime = DateTime.Now;
        private DateTime? EndTime = DateTime.Now;

        /// <summary>
        /// Bound two-way to the MSISDN text box; the filtered export compares it for exact equality
        /// with each respondent's Msisdn.
        /// </summary>
        public string Msisdn { get; set; }
        public string CustomerName { get; set; }

        /// <summary>
        /// Hand-written render tree: until OnInitializedAsync sets isInitialized, only the spinner
        /// and footer are emitted. Sequence numbers inside each nested RenderFragment start again
        /// at 0 because each fragment has its own builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!isInitialized)
            {
                builder.AddMarkupContent(0, "<div class=\"text-center mt-5\"><div class=\"spinner-border text-primary\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div>");
            }
            else
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "row mt-5");

                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "col-2 mt-5");
                builder.OpenComponent<RadzenSidebar>(5);
                builder.AddAttribute(6, "class", "rz-shadow-1");
                // The sidebar content is a lambda, so it runs each time RadzenSidebar renders, not
                // once here.
                builder.AddAttribute(7, "ChildContent", (RenderFragment)(sidebar =>
                {
                    sidebar.OpenComponent<RadzenStack>(0);
                    sidebar.AddAttribute(1, "AlignItems", AlignItems.Center);
                    sidebar.AddAttribute(2, "Class", "rz-mx-auto rz-my-12");
                    sidebar.AddAttribute(3, "ChildContent", (RenderFragment)(logo =>
                    {
                        logo.OpenComponent<RadzenImage>(0);
                        logo.AddAttribute(1, "Path", "./brand-logo.png");
                        logo.AddAttribute(2, "Style", "width: 10rem;");
                        logo.CloseComponent();
                    }));
                    sidebar.CloseComponent();

                    sidebar.OpenComponent<RadzenPanelMenu>(4);
                    sidebar.AddAttribute(5, "ChildContent", (RenderFragment)(menu =>
                    {
                        menu.AddMarkupContent(0, "<div class=\"list-group\"><a href=\"/\" class=\"list-group-item list-group-item-action\">\r\n                            Home\r\n                        </a>\r\n                        <a href=\"/Reports\" class=\"list-group-item list-group-item-action\">\r\n                            Reports\r\n                        </a>\r\n                        <a href=\"/login/admin\" class=\"list-group-item list-group-item-action\">Log Out</a></div>");
                    }));
                    sidebar.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "col-10");
                builder.OpenComponent<RadzenFieldset>(10);
                builder.AddAttribute(11, "Text", "Filter Info");
                builder.AddAttribute(12, "class", "rz-shadow-1");
                builder.AddAttribute(13, "ChildContent", (RenderFragment)(fieldset =>
                {
                    fieldset.OpenComponent<RadzenStack>(0);
                    fieldset.AddAttribute(1, "Gap", "1rem");
                    fieldset.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
                    {
                        // The MSISDN row passes 3 as the small-screen input width, while the date
                        // rows pass 12; all three use 8 of 12 columns from the MD breakpoint up.
                        stack.AddContent(0, FilterRow("Enter Msisdn", 3, MsisdnInput()));
                        // Each date picker gets the current value, a setter that writes back to
                        // the field, and an expression naming the field, the same three pieces
                        // that @bind-Value would generate.
                        stack.AddContent(1, FilterRow("Start Date", 12, DateInput(StartTime, value => StartTime = value, () => StartTime)));
                        stack.AddContent(2, FilterRow("EndDate", 12, DateInput(EndTime, value => EndTime = value, () => EndTime)));
                        stack.AddContent(3, ActionButton("Export Filtered", TaskClickExportXLSFiltered));
                        stack.AddContent(4, ActionButton("Export All", TaskClickExportXLS));
                        stack.AddContent(5, ActionButton("View All", NavigateToViewAll));
                    }));
                    fieldset.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }
            // Emitted outside the if/else, so the footer shows during loading and after it.
            builder.AddMarkupContent(14, "<div class=\"row\"><div class=\"col-12 text-center\"><h6 class=\"display-6\"></h6>Copyright © 2023 — Lorsavia</div></div>");
        }

        /// <summary>
        /// Builds one label/input row: the label column is full width on small screens and 4 of 12
        /// from MD up; the input column uses inputSize on small screens and 8 from MD up, so label
        /// plus input fill the 12-column grid at MD.
        /// </summary>
        private RenderFragment FilterRow(string label, int inputSize, RenderFragment input) => row =>
        {
            row.OpenComponent<RadzenRow>(0);
            row.AddAttribute(1, "AlignItems", AlignItems.Center);
            row.AddAttribute(2, "ChildContent", (RenderFragment)(columns =>
            {
                columns.OpenComponent<RadzenColumn>(0);
                columns.AddAttribute(1, "Size", 12);
                columns.AddAttribute(2, "SizeMD", 4);
                columns.AddAttribute(3, "ChildContent", (RenderFragment)(cell =>
                {
                    cell.OpenComponent<RadzenLabel>(0);
                    cell.AddAttribute(1, "Text", label);
                    cell.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<RadzenColumn>(4);
                columns.AddAttribute(5, "Size", inputSize);
                columns.AddAttribute(6, "SizeMD", 8);
                columns.AddAttribute(7, "ChildContent", input);
                columns.CloseComponent();
            }));
            row.CloseComponent();
        };

        /// <summary>
        /// Reads Msisdn when the fragment renders, so the text box shows the field's current value
        /// on each re-render.
        /// </summary>
        private RenderFragment MsisdnInput() => input =>
        {
            input.OpenComponent<RadzenTextBox>(0);
            input.AddAttribute(1, "Style", "width: 80%;");
            input.AddAttribute(2, "Name", "Msisdn");
            input.AddAttribute(3, "Value", Msisdn);
            // Creating the callback with this as receiver makes the component re-render after the
            // value is stored.
            input.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { Msisdn = value; }));
            input.AddAttribute(5, "ValueExpression", (Expression<Func<string>>)(() => Msisdn));
            input.CloseComponent();
        };

        /// <summary>
        /// The value argument is captured when the fragment is created in BuildRenderTree; since
        /// the setter triggers a re-render, a new fragment with the updated value is built each
        /// time.
        /// </summary>
        private RenderFragment DateInput(DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression) => picker =>
        {
            picker.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            picker.AddAttribute(1, "Style", "width: 80%;");
            picker.AddAttribute(2, "ShowTime", true);
            picker.AddAttribute(3, "ShowSeconds", true);
            picker.AddAttribute(4, "HoursStep", "1.5");
            picker.AddAttribute(5, "MinutesStep", "5");
            picker.AddAttribute(6, "SecondsStep", "10");
            picker.AddAttribute(7, "DateFormat", "MM/dd/yyyy HH:mm");
            picker.AddAttribute(8, "Value", value);
            // An Action<DateTime?> is accepted here, so the field assignment runs synchronously
            // and the component re-renders afterwards.
            picker.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
            picker.AddAttribute(10, "ValueExpression", valueExpression);
            picker.CloseComponent();
        };

        /// <summary>
        /// Wraps one button in a bootstrap row and a col-5 cell; every button gets the same grid
        /// icon and only the text and click handler vary.
        /// </summary>
        private RenderFragment ActionButton(string text, Func<Task> onClick) => row =>
        {
            row.OpenElement(0, "div");
            row.AddAttribute(1, "class", "row");
            row.OpenElement(2, "div");
            row.AddAttribute(3, "class", "col-5");
            row.OpenComponent<RadzenButton>(4);
            row.AddAttribute(5, "Text", text);
            row.AddAttribute(6, "Icon", "grid_on");
            // With this as receiver, the page re-renders once the returned Task completes.
            row.AddAttribute(7, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            row.AddAttribute(8, "class", "mb-4 me-2");
            row.CloseComponent();
            row.CloseElement();
            row.CloseElement();
        };

        /// <summary>
        /// Loads answers and agents one after the other, then fills in agents before narrowing to
        /// the survey. The loop has to run before the assignment to Answers because afterwards
        /// Answers is a deferred query.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isInitialized = false;

            await base.OnInitializedAsync();
            Answers = await Http.GetFromJsonAsync<IEnumerable<Answer>>("https://applications.example/FormsApiGateway/answer");
            Agents = await Http.GetFromJsonAsync<IEnumerable<Agent>>($"https://applications.example/FormsApiGateway/agent");

            // Each answer is assumed to carry a non-null Response; the loop sets the agent object
            // on that response.
            foreach (var item in Answers)
            {
                // Linear search per answer, so the cost is answers × agents. A null AgentID never
                // equals a Guid, so such responses keep Agent null, and the export then writes an
                // empty agent cell.
                item.Response.Agent = Agents.Where(a => a.AgentId == item.Response.AgentID).FirstOrDefault();
            }

            Answers = Answers.Where(s => s.Response.SurveyID == SurveyId);
            // Setting this after the awaits lets the framework's render after OnInitializedAsync
            // completes show the filter panel instead of the spinner.
            isInitialized = true;
        }

        private async Task TaskClickExportXLS()
        {
            await ExportToExcel(jsRuntime, "RateMyServiceReport.xlsx");
        }

        private async Task NavigateToViewAll()
        {
            // The title is percent-encoded so slashes or spaces in it stay inside the single
            // {SurveyTitle} route segment.
            Navigation.NavigateTo("/ViewResponses/" + Uri.EscapeDataString(SurveyTitle) + "/" + SurveyId.ToString()); 
        }


        private async Task TaskClickExportXLSFiltered()
        {
            await ExportToExcelFromFiltered(jsRuntime, "RateMyServiceReport.xlsx");
        }

        /// <summary>
        /// On the grid's first render, adds two groupings: by Response.BeginDate in descending
        /// order, then by respondent full name inside each date. StateHasChanged then makes the
        /// grid draw with the groups.
        /// </summary>
        void OnRender(DataGridRenderEventArgs<Answer> args)
        {
            if (args.FirstRender)
            {
                args.Grid.Groups.Add(new GroupDescriptor()
                {
                    Title = "Date", Property = "Response.BeginDate",
                    SortOrder = SortOrder.Descending
                });

                args.Grid.Groups.Add(new GroupDescriptor()
                {
                    Title = "Respondent", Property = "Response.Respondent.FullName"
                });

                StateHasChanged();
            }
        }

        /// <summary>
        /// Each answer links one question's text to the response it belongs to; several answers
        /// share one Response.
        /// </summary>
        public class Answer
        {
            public string AnswerValue { get; set; }
            public Question Question { get; set; }
            public Response Response { get; set; }
        }

        public class Question
        {
            public string QuestionText { get; set; }
        }

        public class Response
        {
            public Guid ResponseId { get; set; }
            public DateTime BeginDate { get; set; }
            public DateTime EndDate { get; set; }
            public Guid SurveyID { get; set; }
            public Guid? AgentID { get; set; }
            public Agent Agent { get; set; }
            public Respondent Respondent { get; set; }
            public string ServiceDescription { get; set; }
        }

        public class Respondent
        {
            public string FullName { get; set; }
            public string Msisdn { get; set; }
            public string ServiceDescription { get; set; }
        }

        public class Agent
        {
            public Guid AgentId { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
            public string ServiceDescription { get; set; }
        }

        /// <summary>
        /// Writes every answer for the survey, one sheet row per response. Row 1 holds the headers
        /// and data starts at row 2.
        /// </summary>
        public async Task ExportToExcel(IJSRuntime js, string fileName)
        {
            using var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("RateMyServiceReport");

            worksheet.Cell(1, 1).Value = "Respondent Name";
            worksheet.Cell(1, 2).Value = "Respodnent Number";
            worksheet.Cell(1, 3).Value = "Agent";
            worksheet.Cell(1, 4).Value = "Date Of Service";
            worksheet.Cell(1, 5).Value = "Service Desciption";  
            worksheet.Cell(1, 6).Value = "Which Lorsavia Shop did you visit?";
            worksheet.Cell(1, 7).Value = "How satisfied are you with the service you have just received from Lorsavia?";
            worksheet.Cell(1, 8).Value = "On a scale of 0 to 10, how likely would you recommend Lorsavia brand to family and friends?";
            worksheet.Cell(1, 9).Value = "Insert comments or reasons for selected score";
            var rowNumber = 2;

            // Grouping by ResponseId merges a response's answers into one row. For example, a
            // response with three answers writes columns 1–5 three times with the same values and
            // fills up to three of columns 6–9. rowNumber then moves on once per group, not once
            // per answer.
            foreach (var item in this.Answers.GroupBy(e => e.Response.ResponseId))
            {
                foreach (var answer in item)
                {
                    worksheet.Cell(rowNumber, 1).Value = answer.Response.Respondent.FullName;
                    worksheet.Cell(rowNumber, 2).Value = answer.Response.Respondent.Msisdn;
                    // An unmatched agent leaves an empty cell instead of throwing on the null
                    // Agent.
                    worksheet.Cell(rowNumber, 3).Value = answer.Response.Agent?.Email ?? string.Empty;
                    worksheet.Cell(rowNumber, 4).Value = answer.Response.BeginDate;
                    worksheet.Cell(rowNumber, 5).Value = answer.Response.ServiceDescription;
                    // The question text is matched exactly against fixed strings to pick the
                    // column. An answer whose text matches none of them writes nothing to columns
                    // 6–9, but it still rewrites columns 1–5.
                    if (answer.Question.QuestionText.ToString() == "Which Lorsavia Shop did you visit?")
                    {
                        worksheet.Cell(rowNumber, 6).Value = answer.AnswerValue;
                    }
                    else if (answer.Question.QuestionText.ToString() == "How satisfied are you with the service you have just received from Lorsavia?")
                    {
                        worksheet.Cell(rowNumber, 7).Value = answer.AnswerValue;
                    }

                    else if (answer.Question.QuestionText.ToString() == "On a scale of 0 to 10, how likely would you recommend Lorsavia brand to family and friends?")
                    {
                        worksheet.Cell(rowNumber, 8).Value = answer.AnswerValue;
                    }

                    else if (answer.Question.QuestionText.ToString() == "Insert comments or reasons for selected score:")
                    {
                        worksheet.Cell(rowNumber, 9).Value = answer.AnswerValue;
                    }
                   
                }
                rowNumber++;
            }

            var stream = new MemoryStream();
            // ToArray copies the whole buffer whatever Position is, so the bytes are the complete
            // saved workbook.
            stream.Position = 0;
            workbook.SaveAs(stream);

            var fileContent = stream.ToArray();
            // Sends the file name and the byte array to a page-level JavaScript function by that
            // name; Blazor serializes the byte array across the interop boundary.
            await js.InvokeVoidAsync(
                "BlazorDownloadFile",
                fileName,
                fileContent);

        }


        /// <summary>
        /// Same layout and row logic as ExportToExcel, but only for answers inside the date range
        /// whose respondent MSISDN equals the entered value.
        /// </summary>
        public async Task ExportToExcelFromFiltered(IJSRuntime js, string fileName)
        {
            using var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("RateMyServiceReport");

            worksheet.Cell(1, 1).Value = "Respondent Name";
            worksheet.Cell(1, 2).Value = "Respodnent Number";
            worksheet.Cell(1, 3).Value = "Agent";
            worksheet.Cell(1, 4).Value = "Date Of Service";
            worksheet.Cell(1, 5).Value = "Service Desciption";  
            worksheet.Cell(1, 6).Value = "Which Lorsavia Shop did you visit?";
            worksheet.Cell(1, 7).Value = "How satisfied are you with the service you have just received from Lorsavia?";
            worksheet.Cell(1, 8).Value = "On a scale of 0 to 10, how likely would you recommend Lorsavia brand to family and friends?";
            worksheet.Cell(1, 9).Value = "Insert comments or reasons for selected score";
            var rowNumber = 2;

            // The comparisons with the nullable bounds are lifted: if StartTime or EndTime is
            // null, every comparison is false and the sheet has headers only. Both bounds are
            // inclusive. Msisdn must match exactly, so an empty or null filter only matches
            // respondents with that same value. The filter runs before grouping, so all answers of
            // a matching response end up on one row.
            foreach (var item in Answers.Where(a => a.Response.BeginDate >= StartTime && a.Response.BeginDate <= EndTime && a.Response.Respondent.Msisdn == Msisdn).GroupBy(e => e.Response.ResponseId))
            {
                foreach (var answer in item)
                {
                    worksheet.Cell(rowNumber, 1).Value = answer.Response.Respondent.FullName;
                    worksheet.Cell(rowNumber, 2).Value = answer.Response.Respondent.Msisdn;
                    worksheet.Cell(rowNumber, 3).Value = answer.Response.Agent?.Email ?? string.Empty;
                    worksheet.Cell(rowNumber, 4).Value = answer.Response.BeginDate;
                    worksheet.Cell(rowNumber, 5).Value = answer.Response.ServiceDescription;
                    if (answer.Question.QuestionText.ToString() == "Which Lorsavia Shop did you visit?")
                    {
                        worksheet.Cell(rowNumber, 6).Value = answer.AnswerValue;
                    }
                    else if (answer.Question.QuestionText.ToString() == "How satisfied are you with the service you have just received from Lorsavia?")
                    {
                        worksheet.Cell(rowNumber, 7).Value = answer.AnswerValue;
                    }

                    else if (answer.Question.QuestionText.ToString() == "On a scale of 0 to 10, how likely would you recommend Lorsavia brand to family and friends?")
                    {
                        worksheet.Cell(rowNumber, 8).Value = answer.AnswerValue;
                    }

                    else if (answer.Question.QuestionText.ToString() == "Insert comments or reasons for selected score:")
                    {
                        worksheet.Cell(rowNumber, 9).Value = answer.AnswerValue;
                    }

                }
                // One row per matching response, as in the unfiltered export.
                rowNumber++;
            }

            var stream = new MemoryStream();
            stream.Position = 0;
            workbook.SaveAs(stream);

            var fileContent = stream.ToArray();
            // The file name is the same as the unfiltered export's, so the two downloads differ
            // only in their contents.
            await js.InvokeVoidAsync(
                "BlazorDownloadFile",
                fileName,
                fileContent);

        }
    }

}
