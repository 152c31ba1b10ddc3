using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using RateMyService.Pages;
using Xunit;

namespace RateMyService.Tests;

public class SurveyTests
{
    private record StoredAnswer(string AnswerValue, Guid QuestionID, Guid ResponseID, Responses.Question Question, Responses.Response Response);

    private static async Task<string[]> Stored(Harness harness, Guid response) =>
        (await harness.Call<List<StoredAnswer>>("answer")).Where(a => a.ResponseID == response).Select(a => a.AnswerValue).ToArray();

    [Fact]
    public async Task FeedbackLinkPostsTheCustomersAnswers()
    {
        using var harness = new Harness();
        var response = await harness.Respond(Harness.Feedback, "Thato Mohapi", "26658009999", null, DateTime.Now);
        var cut = harness.Open($"/feedback/{Harness.Feedback}/{response}/Thato/Mohapi");
        Assert.Equal(" Hello Thato Mohapi", cut.Find("h5.card-title").TextContent);

        var shop = cut.Find("input[type=text]");
        await shop.InputAsync("Maseru");
        await shop.KeyUpAsync(new KeyboardEventArgs());
        await shop.InputAsync("Maseru Mall"); // autofilled: no key is released
        await cut.FindAll("button[type=button]")[3].ClickAsync(new MouseEventArgs());
        await cut.FindAll(".rz-radio-btn")[7].ClickAsync(new MouseEventArgs());
        var comment = cut.Find("textarea");
        await comment.InputAsync("Quick");
        await comment.KeyUpAsync(new KeyboardEventArgs());
        await comment.InputAsync("Quick and kind"); // pasted with the mouse
        await cut.Find("form").SubmitAsync(EventArgs.Empty);

        cut.WaitForAssertion(() => Assert.Equal(["Thank you for your feedback"], harness.Notes));
        var stored = await harness.Call<List<StoredAnswer>>("answer");
        Assert.Equal(["Maseru Mall", "4", "8", "Quick and kind"], stored.Select(a => a.AnswerValue));
        Assert.Equal(Harness.FeedbackQuestions, stored.Select(a => a.QuestionID));
        Assert.All(stored, a => Assert.Equal(("Thato Mohapi", "26658009999"), (a.Response.Respondent.FullName, a.Response.Respondent.Msisdn)));
    }

    [Fact]
    public void PreviewShowsTheQuestionsWithSubmitDisabled()
    {
        using var harness = new Harness();
        var cut = harness.Open($"/surveyUpdate/{Harness.Feedback}/Preview");

        Assert.Equal(4, cut.FindComponents<Question>().Count);
        Assert.NotNull(cut.Find("textarea"));
        Assert.True(cut.Find("button[type=submit]").HasAttribute("disabled"));
    }

    [Fact]
    public async Task SurveyFromTheApiPostsAnAnswerForEveryQuestionType()
    {
        using var harness = new Harness();
        var response = await harness.Respond(Harness.ShopVisit, "Thato Mohapi", "26658009999", null, DateTime.Now);
        var cut = harness.Open($"/surveyCreate/{Harness.ShopVisit}/{response}/Thato");
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("input[type=checkbox]").Count));
        cut.WaitForAssertion(() => Assert.Equal(["Maseru", "Leribe", "Mafeteng"], cut.FindAll("input[type=radio]").Select(r => r.GetAttribute("value"))));
        Assert.NotNull(Assert.Single(cut.FindAll("input[type=radio]").Select(r => r.GetAttribute("name")).Distinct()));

        await cut.FindAll("input[type=radio]")[1].ChangeAsync("Leribe");
        await cut.FindAll("input[type=checkbox]")[0].ChangeAsync(true);
        await cut.FindAll("input[type=checkbox]")[2].ChangeAsync(true);
        var date = cut.Find("input[type=date]");
        await date.InputAsync("2026-12-01");
        await date.ChangeAsync("2026-12-01");
        var place = cut.Find("input.form-control[type=text]");
        await place.InputAsync("Ro");
        await place.InputAsync("Roma");
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("paid", "receipt.pdf"));
        await cut.Find("form").SubmitAsync(EventArgs.Empty);

        cut.WaitForAssertion(() => Assert.False(cut.Find("button[type=submit]").HasAttribute("disabled")));
        var stored = await Stored(harness, response);
        Assert.Equal(5, stored.Length);
        Assert.Equal(["Leribe", "Airtime,SIM swap,"], stored[..2]);
        Assert.Equal(new DateTime(2026, 12, 1), DateTime.Parse(stored[2]));
        Assert.Equal(["Roma", "receipt.pdf"], stored[3..]);
    }

    [Theory]
    [InlineData("/feedback/4f00949a-9793-42a5-a1c3-9fc0275c188f/{0}/Thato")]
    [InlineData("/surveyCreate/276d0aa2-32b3-4843-8bc9-a90d9c2f9a25/{0}/Thato")]
    public async Task AnswersTheServerRefusesAreReportedAndCanBeSentAgain(string link)
    {
        using var harness = new Harness();
        var cut = harness.Open(string.Format(link, Guid.NewGuid())); // a response the server doesn't know
        cut.WaitForAssertion(() => cut.Find("input[type=text]"));
        await cut.Find("input[type=text]").InputAsync("Roma");
        await cut.Find("form").SubmitAsync(EventArgs.Empty);

        cut.WaitForAssertion(() => Assert.Equal(["Your feedback could not be sent"], harness.Notes));
        Assert.False(cut.Find("button[type=submit]").HasAttribute("disabled"));
    }

    [Fact]
    public void SurveyFromTheApiInPreviewDisablesSubmit()
    {
        using var harness = new Harness();
        var cut = harness.Open($"/surveyCreate/{Harness.ShopVisit}/Preview");

        cut.WaitForAssertion(() => Assert.Equal(5, cut.FindComponents<Question>().Count));
        Assert.True(cut.Find("button[type=submit]").HasAttribute("disabled"));
    }
}
