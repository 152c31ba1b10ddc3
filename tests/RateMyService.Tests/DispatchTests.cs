using Bunit;
using RateMyService.Pages;
using Xunit;

namespace RateMyService.Tests;

public class DispatchTests
{
    private static async Task<IRenderedComponent<App>> Dispatch(Harness harness, Guid agent, string msisdn)
    {
        var cut = harness.Open($"/dispatchLink/{Harness.Feedback}/{agent}");
        await cut.Find("#fullname").ChangeAsync("Palesa Mpho Mokoena");
        await cut.Find("#msisdn").ChangeAsync(msisdn);
        await cut.Find("#description").ChangeAsync("SIM swap");
        await cut.Find("form").SubmitAsync(EventArgs.Empty);
        return cut;
    }

    [Fact]
    public async Task SendsTheFeedbackLinkBySms()
    {
        using var harness = new Harness();
        var agent = Guid.NewGuid();
        var cut = await Dispatch(harness, agent, "58001234");
        cut.WaitForAssertion(() => Assert.Equal(["Sms sent!"], harness.Notes));

        var response = Assert.Single(await harness.Call<List<DispatchLink.Response>>("response"));
        Assert.Equal((Harness.Feedback, agent, "SIM swap"), (response.SurveyID, response.AgentID, response.ServiceDescription));
        var link = cut.Find(".alert p").TextContent;
        Assert.Equal($"http://localhost/feedback/{Harness.Feedback}/{response.ResponseId}/Palesa/Mpho%20Mokoena", link);

        Assert.Equal(" Hello Palesa Mpho Mokoena", harness.Open(new Uri(link).AbsolutePath).Find("h5.card-title").TextContent);
    }

    [Fact]
    public async Task ANumberWithLettersIsNotSent()
    {
        using var harness = new Harness();
        var cut = await Dispatch(harness, Guid.NewGuid(), "58abc");
        cut.WaitForAssertion(() => Assert.Equal(["Sent Error!"], harness.Notes));
    }

    [Theory]
    [InlineData("Respondent")]
    [InlineData("Notification")]
    public async Task AFailedCallIsReportedAndFreesTheForm(string down)
    {
        using var harness = new Harness();
        harness.Down.Add(down);
        var cut = await Dispatch(harness, Guid.NewGuid(), "58001234");

        cut.WaitForAssertion(() => Assert.Equal(["Sent Error!"], harness.Notes));
        Assert.False(cut.Find("button[type=submit]").HasAttribute("disabled"));
        Assert.Null(cut.Find("#msisdn").GetAttribute("value"));
    }
}
