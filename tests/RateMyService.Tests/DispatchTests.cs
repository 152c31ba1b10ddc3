using Bunit;
using RateMyService.Pages;
using Xunit;

namespace RateMyService.Tests;

public class DispatchTests
{
    private static IRenderedComponent<App> Dispatch(Harness harness, Guid agent, string msisdn)
    {
        var cut = harness.Open($"/dispatchLink/{Harness.Feedback}/{agent}");
        cut.Find("#fullname").Change("Palesa Mokoena");
        cut.Find("#msisdn").Change(msisdn);
        cut.Find("#description").Change("SIM swap");
        cut.Find("form").Submit();
        return cut;
    }

    [Fact]
    public async Task SendsTheFeedbackLinkBySms()
    {
        using var harness = new Harness();
        var agent = Guid.NewGuid();
        var cut = Dispatch(harness, agent, "58001234");
        cut.WaitForAssertion(() => Assert.Equal(["Sms sent!"], harness.Notes));

        var response = Assert.Single(await harness.Call<List<DispatchLink.Response>>("response"));
        Assert.Equal((Harness.Feedback, agent, "SIM swap"), (response.SurveyID, response.AgentID, response.ServiceDescription));
        Assert.Equal($"http://localhost/feedback/{Harness.Feedback}/{response.ResponseId}/Palesa/Mokoena", cut.Find(".alert p").TextContent);
    }

    [Fact]
    public void ANumberWithLettersIsNotSent()
    {
        using var harness = new Harness();
        var cut = Dispatch(harness, Guid.NewGuid(), "58abc");
        cut.WaitForAssertion(() => Assert.Equal(["Sent Error!"], harness.Notes));
    }
}
