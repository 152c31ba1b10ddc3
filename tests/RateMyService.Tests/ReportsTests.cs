using Bunit;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components.Web;
using Radzen.Blazor;
using RateMyService.Pages;
using Xunit;

namespace RateMyService.Tests;

public class ReportsTests
{
    private static readonly DateTime March = new(2026, 3, 1, 10, 0, 0);

    /// <summary>
    /// Opens the export page of the feedback survey after two customers' feedback, one of them
    /// twice, and an answer to the other survey.
    /// </summary>
    private static async Task<IRenderedComponent<App>> OpenExport(Harness harness)
    {
        var agent = await harness.Call<Login.Agent>("Agent", new { Name = "consultant", Email = "consultant@example.org" });
        await harness.Respond(Harness.Feedback, "Thato Mohapi", "26658009999", agent.AgentId, March, "Maseru Mall", "4", "8", "Quick and kind");
        await harness.Respond(Harness.Feedback, "Palesa Mokoena", "26658001111", null, March.AddDays(3), "Leribe", "2");
        await harness.Respond(Harness.Feedback, "Thato Mohapi", "26658009999", agent.AgentId, March.AddMonths(3), "Mafeteng");
        await harness.Respond(Harness.ShopVisit, "Thato Mohapi", "26658009999", agent.AgentId, March, "Roma");
        var cut = harness.Open($"/ExportResponses/Rate My Service/{Harness.Feedback}");
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll("button")));
        return cut;
    }

    /// <summary>Clicks a button and reads the workbook handed to BlazorDownloadFile, a row of cell texts each.</summary>
    private static async Task<string[][]> Download<TPage>(Harness harness, IRenderedComponent<TPage> cut, string button)
        where TPage : Microsoft.AspNetCore.Components.IComponent
    {
        var before = harness.Ctx.JSInterop.Invocations["BlazorDownloadFile"].Count;
        await cut.FindAll("button").First(b => b.TextContent.Contains(button)).ClickAsync(new MouseEventArgs());
        cut.WaitForAssertion(() => Assert.Equal(before + 1, harness.Ctx.JSInterop.Invocations["BlazorDownloadFile"].Count));
        var download = harness.Ctx.JSInterop.Invocations["BlazorDownloadFile"][before];
        Assert.Equal("RateMyServiceReport.xlsx", download.Arguments[0]);
        using var workbook = new XLWorkbook(new MemoryStream((byte[])download.Arguments[1]!));
        return workbook.Worksheet(1).RowsUsed().Select(row => Enumerable.Range(1, 9).Select(c => row.Cell(c).Value.IsDateTime ? row.Cell(c).GetDateTime().ToString("s") : row.Cell(c).GetString()).ToArray()).ToArray();
    }

    private static string[] Row(string name, string msisdn, string agent, DateTime date, params string[] answers) =>
        [name, msisdn, agent, date.ToString("s"), "SIM swap", .. answers.Concat(Enumerable.Repeat("", 4 - answers.Length))];

    private static readonly string[] Header =
    [
        "Respondent Name", "Respodnent Number", "Agent", "Date Of Service", "Service Desciption", "Which Lorsavia Shop did you visit?",
        "How satisfied are you with the service you have just received from Lorsavia?",
        "On a scale of 0 to 10, how likely would you recommend Lorsavia brand to family and friends?",
        "Insert comments or reasons for selected score",
    ];

    private static readonly string[][] AllRows =
    [
        Header,
        Row("Thato Mohapi", "26658009999", "consultant@example.org", March, "Maseru Mall", "4", "8", "Quick and kind"),
        Row("Palesa Mokoena", "26658001111", "", March.AddDays(3), "Leribe", "2"),
        Row("Thato Mohapi", "26658009999", "consultant@example.org", March.AddMonths(3), "Mafeteng"),
    ];

    [Fact]
    public async Task ReportsListsTheSurveysAndOpensTheirExport()
    {
        using var harness = new Harness();
        var cut = harness.Open("/Reports");
        cut.WaitForAssertion(() => Assert.Equal(["Rate My Service", "Shop Visit"], cut.FindAll("li .fw-bold").Select(s => s.TextContent)));

        await cut.FindAll("li")[0].ClickAsync(new MouseEventArgs());

        Assert.Equal($"/ExportResponses/Rate My Service/{Harness.Feedback}", harness.Uri);
    }

    [Fact]
    public async Task ExportAllWritesARowPerResponseOfTheSurvey()
    {
        using var harness = new Harness();
        var cut = await OpenExport(harness);

        Assert.Equal(AllRows, await Download(harness, cut, "Export All"));
    }

    [Fact]
    public async Task ExportFilteredKeepsTheNumbersResponsesInTheDates()
    {
        using var harness = new Harness();
        var cut = await OpenExport(harness);
        var pickers = cut.FindComponents<RadzenDatePicker<DateTime?>>();
        await cut.InvokeAsync(() => pickers[0].Instance.ValueChanged.InvokeAsync(March.AddDays(-1)));
        await cut.InvokeAsync(() => pickers[1].Instance.ValueChanged.InvokeAsync(March.AddMonths(1)));

        await cut.Find("input[name=Msisdn]").ChangeAsync("26658009999");
        Assert.Equal([Header, AllRows[1]], await Download(harness, cut, "Export Filtered"));

        await cut.Find("input[name=Msisdn]").ChangeAsync("58009999");
        Assert.Equal([Header], await Download(harness, cut, "Export Filtered"));
    }

    [Fact]
    public async Task ViewAllShowsTheAnswersGroupedAndExportsTheSameWorkbook()
    {
        using var harness = new Harness();
        var cut = await OpenExport(harness);
        await cut.FindAll("button").First(b => b.TextContent.Contains("View All")).ClickAsync(new MouseEventArgs());
        cut.WaitForAssertion(() => Assert.Equal($"/ViewResponses/Rate My Service/{Harness.Feedback}", harness.Uri));

        cut.WaitForAssertion(() => Assert.Contains("Respondent: Palesa Mokoena", cut.Markup));
        Assert.Contains("Quick and kind", cut.Markup);
        Assert.DoesNotContain("Roma", cut.Markup);
        Assert.Equal(AllRows, await Download(harness, cut, "Export All"));
    }
}
