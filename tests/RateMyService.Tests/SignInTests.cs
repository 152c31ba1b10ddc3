using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using RateMyService.Pages;
using Xunit;

namespace RateMyService.Tests;

public class SignInTests
{
    private static async Task<IRenderedComponent<App>> SignIn(Harness harness, string type, string username, string password)
    {
        var cut = harness.Open("/login/" + type);
        await cut.Find("#fullname").ChangeAsync(username);
        await cut.Find("input[type=password]").ChangeAsync(password);
        await cut.Find("form").SubmitAsync(EventArgs.Empty);
        return cut;
    }

    [Fact]
    public async Task AdminReachesTheSurveysAndOpensAPreview()
    {
        using var harness = new Harness();
        var app = await SignIn(harness, "admin", "admin", "admin-pass");
        app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("h5").Count));
        Assert.Equal("/", harness.Uri);
        Assert.True(harness.Get<LoginState>().LoggedIn);

        await app.FindAll("div.col").First(card => card.TextContent.Contains("Rate My Service")).ClickAsync(new MouseEventArgs());

        Assert.Equal($"/surveyUpdate/{Harness.Feedback}/Preview", harness.Uri);
        Assert.True(app.Find("button[type=submit]").HasAttribute("disabled"));
    }

    [Theory]
    [InlineData("consultant", "consultant-pass", "Access Denied")]
    [InlineData("admin", "wrong", "Incorrect username or password")]
    public async Task AdminSignInRefuses(string username, string password, string note)
    {
        using var harness = new Harness();
        (await SignIn(harness, "admin", username, password)).WaitForAssertion(() => Assert.Equal([note], harness.Notes));
        Assert.Equal("/login/admin", harness.Uri);
        Assert.False(harness.Get<LoginState>().LoggedIn);
    }

    [Fact]
    public async Task ConsultantIsCreatedOnceAndPicksASurveyToDispatch()
    {
        using var harness = new Harness();
        (await SignIn(harness, "consulting", "consultant", "consultant-pass")).WaitForAssertion(() => Assert.StartsWith("/consulting/", harness.Uri));
        var agent = Assert.Single(await harness.Call<List<Login.Agent>>("agent"));
        Assert.Equal($"/consulting/{agent.AgentId}", harness.Uri);

        var app = await SignIn(harness, "consulting", "consultant", "consultant-pass");
        app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("h5").Count));
        Assert.Equal($"/consulting/{agent.AgentId}", harness.Uri);
        Assert.Single(await harness.Call<List<Login.Agent>>("agent"));

        await app.FindAll("div.col").First(card => card.TextContent.Contains("Shop Visit")).ClickAsync(new MouseEventArgs());

        Assert.Equal($"/dispatchLink/{Harness.ShopVisit}/{agent.AgentId}", harness.Uri);
        Assert.NotNull(app.Find("#msisdn"));
    }
}
