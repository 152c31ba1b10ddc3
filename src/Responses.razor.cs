/*
 * Loads every answer and every agent over HTTP, attaches each answer's response to the agent whose
 * ID matches, then keeps only the answers for the survey named in the route. The filtered Answers
 * drive a Radzen data grid that, on its first render, groups rows by response start date (newest
 * first) and then by respondent name. The Excel export reads the same Answers, so it depends on
 * initialization having finished. It builds a ClosedXML workbook with one row per response,
 * spreads that response's answers across fixed question columns by matching question text, and
 * passes the bytes to a JavaScript download function.
 */
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.IO;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace RateMyService.Pages
{
    [Route("/ViewResponses/{SurveyTitle}/{SurveyId:guid}")]
    public partial class Responses
    {
        [Inject]
        private IJSRuntime jsRuntime { get; set; }
        [Inject]
        private SurveyConfigState StateContainer { get; set; }
        [Inject]

        private HttpClient Http { get; set; }
        [Parameter]
        public string SurveyTitle { get; set; }

        RadzenDataGrid<Responses.Answer> grid;
        [Parameter]
        public Guid SurveyId { get; set; }

        /// <summary>
        /// Set to true only after answers are fetched, linked to agents and filtered, so it marks
        /// when Answers is ready to show.
        /// </summary>
        private bool isInitialized = false;

        IEnumerable<Answer> Answers;

        IEnumerable<Response> AllResponses;
        IEnumerable<Agent> Agents;

        /// <summary>
        /// Shape of the JSON returned by the answer endpoint. Each answer embeds its question and
        /// its whole response, and the response embeds the respondent.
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
            /// <summary>
            /// Nullable, so a response may have no agent. A lifted comparison against null is
            /// false, so such a response keeps a null Agent.
            /// </summary>
            public Guid? AgentID { get; set; }
            /// <summary>
            /// Not taken from the answer JSON. It is filled in after loading by matching AgentID
            /// against the separately fetched agent list.
            /// </summary>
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


        protected override async Task OnInitializedAsync()
        {

            isInitialized = false;
            await base.OnInitializedAsync();
            Answers = await Http.GetFromJsonAsync<IEnumerable<Answer>>("https://forms.example/FormsApiGateway/answer");
            Agents = await Http.GetFromJsonAsync<IEnumerable<Agent>>("https://forms.example/FormsApiGateway/agent");

            // Links each response to its agent. For example, a response with AgentID X gets the
            // agent whose AgentId is X. A null or unmatched ID leaves Agent null, which the export
            // covers with ?.Email.
            foreach (var item in Answers)
            {
                item.Response.Agent = Agents.Where(a => a.AgentId == item.Response.AgentID).FirstOrDefault();
            }

            // Filtering runs after linking, so the loop above walks every answer from every
            // survey. Where is deferred, so this filter runs again each time Answers is
            // enumerated.
            Answers = Answers.Where(s => s.Response.SurveyID == SurveyId); 

            await jsRuntime.InvokeAsync<string>("console.log", Answers);

            isInitialized = true;
        }

        private async Task TaskClickExportXLS()
        {
            await ExportToExcel(jsRuntime, "RateMyServiceReport.xlsx");
        }


        /// <summary>
        /// Groups are added only on the first render so later renders do not stack duplicate
        /// descriptors. StateHasChanged then redraws the grid with the grouping applied.
        /// </summary>
        void OnRender(DataGridRenderEventArgs<Responses.Answer> args)
        {
            if (args.FirstRender)
            {
                // Groups by the full BeginDate value, time included, so two responses on the same
                // day with different times fall into separate groups.
                args.Grid.Groups.Add(new GroupDescriptor()
                {
                    Title = "Date",
                    Property = "Response.BeginDate",
                    SortOrder = SortOrder.Descending
                });

                args.Grid.Groups.Add(new GroupDescriptor()
                {
                    Title = "Respondent",
                    Property = "Response.Respondent.FullName"
                });

                StateHasChanged();
            }

        }



        public async Task ExportToExcel(IJSRuntime js, string fileName)
        {
            using var workbook = new XLWorkbook();

            var worksheet = workbook.Worksheets.Add("RateMyServiceReport");

            worksheet.Cell("A1").Value = "Respondent Name";
            worksheet.Cell("B1").Value = "Respodnent Number";
            worksheet.Cell("C1").Value = "Agent";
            worksheet.Cell("D1").Value = "Date Of Service";
            worksheet.Cell("E1").Value = "Service Desciption";
            worksheet.Cell("F1").Value = "Which Lorsavia Shop did you visit?";
            worksheet.Cell("G1").Value = "How satisfied are you with the service you have just received from Lorsavia?";
            worksheet.Cell("H1").Value = "On a scale of 0 to 10, how likely would you recommend Lorsavia brand to family and friends?";
            worksheet.Cell("I1").Value = "Insert comments or reasons for selected score";

            // Row 1 holds the headers, so data starts on row 2.
            var rowNumber = 2;

            foreach (var surveyResponses in Answers.GroupBy(e => e.Response.ResponseId))
            {
                foreach (var item in surveyResponses)
                {

                    worksheet.Cell(rowNumber, 1).Value = item.Response.Respondent.FullName;
                    worksheet.Cell(rowNumber, 2).Value = item.Response.Respondent.Msisdn;
                    worksheet.Cell(rowNumber, 3).Value = item.Response.Agent?.Email ?? "";
                    worksheet.Cell(rowNumber, 4).Value = item.Response.BeginDate;
                    worksheet.Cell(rowNumber, 5).Value = item.Response.ServiceDescription;

                    // Matching is exact and case-sensitive, so a question whose text matches none
                    // of these branches writes no cell.
                    if (item.Question.QuestionText.ToString() == "Which Lorsavia Shop did you visit?")
                    {
                        worksheet.Cell(rowNumber, 6).Value = item.AnswerValue;
                    }
                    else if (item.Question.QuestionText.ToString() == "How satisfied are you with the service you have just received from Lorsavia?")
                    {
                        worksheet.Cell(rowNumber, 7).Value = item.AnswerValue;
                    }
                    else if (item.Question.QuestionText.ToString() == "On a scale of 0 to 10, how likely would you recommend Lorsavia brand to family and friends?")
                    {
                        worksheet.Cell(rowNumber, 8).Value = item.AnswerValue;
                    }
                    else if (item.Question.QuestionText.ToString() == "Insert comments or reasons for selected score:")
                    {
                        worksheet.Cell(rowNumber, 9).Value = item.AnswerValue;
                    }
                }
                rowNumber++;
            }

            using var stream = new MemoryStream();
            stream.Position = 0;
            workbook.SaveAs(stream);
            // ToArray copies the whole buffer whatever the stream position is, so the saved
            // workbook is captured in full.
            var content = stream.ToArray();

            // Calls a JavaScript function by name, so BlazorDownloadFile must be defined on the
            // page for the download to happen.
            await js.InvokeVoidAsync("BlazorDownloadFile", fileName, content);
        }
    }
}
