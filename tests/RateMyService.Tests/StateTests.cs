using Bunit;
using Microsoft.AspNetCore.Components.Web;
using RateMyService.Pages;
using Xunit;

namespace RateMyService.Tests;

public class StateTests
{
    private static readonly Guid QuestionId = Guid.NewGuid(), ResponseId = Guid.NewGuid();

    [Fact]
    public async Task SingleSentenceKeepsOneAnswerPerQuestionAndResponse()
    {
        using var harness = new Harness();
        IRenderedComponent<SingleSentence> Render(Guid response) =>
            harness.Ctx.Render<SingleSentence>(p => p.Add(c => c.QuestionId, QuestionId).Add(c => c.ResponseID, response));
        async Task Type(IRenderedComponent<SingleSentence> cut, string text)
        {
            await cut.Find("input").InputAsync(text);
            await cut.Find("input").KeyUpAsync(new KeyboardEventArgs());
        }

        var shop = Render(ResponseId);
        await Type(shop, "Maseru");
        await Type(shop, "Maseru Mall");
        await Type(Render(Guid.NewGuid()), "Leribe");

        var answers = harness.Get<SurveyConfigState>().GetAnswers();
        Assert.Equal(["Maseru Mall", "Leribe"], answers.Select(a => a.AnswerValue));
        Assert.Equal(ResponseId, answers[0].ResponseID);
    }

    [Fact]
    public async Task MultiSelectDropsAnOptionTickedASecondTime()
    {
        using var harness = new Harness();
        var options = new List<Question.Option> { new() { Value = "Airtime" }, new() { Value = "Data" }, new() { Value = "SIM swap" } };
        var cut = harness.Ctx.Render<MultiSelect>(p => p
            .Add(c => c.QuestionId, QuestionId).Add(c => c.ResponseID, ResponseId).Add(c => c.QuestionOptions, options));

        foreach (var index in new[] { 0, 2, 1, 0 })
        {
            await cut.FindAll("input[type=checkbox]")[index].ChangeAsync(true);
        }

        Assert.Equal("SIM swap,Data,", Assert.Single(harness.Get<SurveyConfigState>().GetAnswers()).AnswerValue);
    }
}
