using Bunit;
using Microsoft.AspNetCore.Components;
using RateMyService.Pages;
using Xunit;

namespace RateMyService.Tests;

public class SignInTests
{
    private static IRenderedComponent<App> SignIn(Harness harness, string type, string username, string password)
    {
        var cut = harness.Open("/login/" + type);
        cut.Find("#fullname").Change(username);
        cut.Find("input[type=password]").Change(password);
        cut.Find("form").Submit();
        return cut;
    }

    [Fact]
    public void AdminReachesTheSurveysAndOpensAPreview()
    {
        using var harness = new Harness();
        var app = SignIn(harness, "admin", "admin", "admin-pass");
        app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("h5").Count));
        Assert.Equal("/", harness.Uri);
        Assert.True(harness.Get<LoginState>().LogginIn);

        app.FindAll("div.col").First(card => card.TextContent.Contains("Rate My Service")).Click();

        Assert.Equal($"/surveyUpdate/{Harness.Feedback}/Preview", harness.Uri);
        Assert.True(app.Find("button[type=submit]").HasAttribute("disabled"));
    }

    [Theory]
    [InlineData("consultant", "consultant-pass", "Access Denied")]
    [InlineData("admin", "wrong", "Incorrect username or password")]
    public void AdminSignInRefuses(string username, string password, string note)
    {
        using var harness = new Harness();
        SignIn(harness, "admin", username, password).WaitForAssertion(() => Assert.Equal([note], harness.Notes));
        Assert.Equal("/login/admin", harness.Uri);
        Assert.False(harness.Get<LoginState>().LogginIn);
    }

    [Fact]
    public async Task ConsultantIsCreatedOnceAndPicksASurveyToDispatch()
    {
        using var harness = new Harness();
        SignIn(harness, "consulting", "consultant", "consultant-pass").WaitForAssertion(() => Assert.StartsWith("/consulting/", harness.Uri));
        var agent = Assert.Single(await harness.Call<List<Login.Agent>>("agent"));
        Assert.Equal($"/consulting/{agent.AgentId}", harness.Uri);

        var app = SignIn(harness, "consulting", "consultant", "consultant-pass");
        app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("h5").Count));
        Assert.Equal($"/consulting/{agent.AgentId}", harness.Uri);
        Assert.Single(await harness.Call<List<Login.Agent>>("agent"));

        app.FindAll("div.col").First(card => card.TextContent.Contains("Shop Visit")).Click();

        Assert.Equal($"/dispatchLink/{Harness.ShopVisit}/{agent.AgentId}", harness.Uri);
        Assert.NotNull(app.Find("#msisdn"));
    }
}
