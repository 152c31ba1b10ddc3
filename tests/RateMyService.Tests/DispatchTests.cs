using Bunit;
using RateMyService.Pages;
using Xunit;

namespace RateMyService.Tests;

public class DispatchTests
{
    private static async Task<IRenderedComponent<App>> Dispatch(Harness harness, Guid agent, string msisdn)
    {
        var cut = harness.Open($"/dispatchLink/{Harness.Feedback}/{agent}");
        await cut.Find("#fullname").ChangeAsync("Palesa Mokoena");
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
        Assert.Equal($"http://localhost/feedback/{Harness.Feedback}/{response.ResponseId}/Palesa/Mokoena", cut.Find(".alert p").TextContent);
    }

    [Fact]
    public async Task ANumberWithLettersIsNotSent()
    {
        using var harness = new Harness();
        var cut = await Dispatch(harness, Guid.NewGuid(), "58abc");
        cut.WaitForAssertion(() => Assert.Equal(["Sent Error!"], harness.Notes));
    }
}
