// Stand-in for the forms API gateway that the pages call: a small working replacement that keeps
// its data in memory, seeded from seed.json, and serves the same routes under each path prefix the
// pages use. Its Notification (the SMS gateway) and ActiveDirectoryAuth (the sign-in service)
// endpoints are plain stand-ins of those services.
using System.Text.Json;
using System.Text.RegularExpressions;
using FormsApi;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors();
var app = builder.Build();
app.UseCors(policy => policy.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());

var data = JsonSerializer.Deserialize<FormsData>(
    File.ReadAllText(Path.Combine(app.Environment.ContentRootPath, "seed.json")), JsonSerializerOptions.Web)!;
var questions = data.Surveys.SelectMany(s => s.Questions).ToList();

foreach (var prefix in new[] { "/FormsApiGateway", "/FormsAPI/api", "/api" })
{
    var api = app.MapGroup(prefix);
    api.MapGet("survey", () => data.Surveys);
    api.MapGet("survey/{id:guid}", (Guid id) => data.Surveys.Single(s => s.SurveyID == id));
    api.MapGet("QuestionType/{id:guid}", (Guid id) => data.QuestionTypes.Single(t => t.Id == id));
    api.MapGet("question/{id:guid}", (Guid id) => questions.Single(q => q.QuestionID == id));

    api.MapGet("agent", () => data.Agents);
    api.MapPost("agent", (Agent agent) => Store(data.Agents, agent with { AgentId = Guid.NewGuid() }));
    api.MapPost("respondent", (Respondent respondent) => Store(data.Respondents, respondent with { RespondentId = Guid.NewGuid() }));
    api.MapGet("response", () => data.Responses);
    api.MapPost("response", (Response response) => Store(data.Responses, response with
    {
        ResponseId = Guid.NewGuid(),
        Respondent = data.Respondents.Single(r => r.RespondentId == response.RespondentID)
    }));

    api.MapGet("answer", () => data.Answers.Select(a => new
    {
        a.AnswerValue,
        a.QuestionID,
        a.ResponseID,
        Question = questions.Single(q => q.QuestionID == a.QuestionID),
        Response = data.Responses.Single(r => r.ResponseId == a.ResponseID)
    }));
    // An answer to an unknown question or response is refused, so that GET answer can join each answer to both.
    api.MapPost("answer", (Answer answer) =>
        questions.Any(q => q.QuestionID == answer.QuestionID) && data.Responses.Any(r => r.ResponseId == answer.ResponseID)
            ? Results.Ok(Store(data.Answers, answer))
            : Results.BadRequest());

    api.MapPost("Notification", (Sms sms) =>
    {
        Console.WriteLine($"SMS to {sms.Msisdn}: {sms.Msg}");
        return Regex.IsMatch(sms.Msisdn ?? "", "^[0-9]+$") && !string.IsNullOrEmpty(sms.Msg);
    });
    api.MapPost("ActiveDirectoryAuth", (User user) => data.Users.Contains(user));
}

app.Run();

static T Store<T>(List<T> list, T item)
{
    list.Add(item);
    return item;
}

namespace FormsApi
{
    public class FormsData
    {
        public List<User> Users { get; set; } = [];
        public List<QuestionType> QuestionTypes { get; set; } = [];
        public List<Survey> Surveys { get; set; } = [];
        public List<Agent> Agents { get; set; } = [];
        public List<Respondent> Respondents { get; set; } = [];
        public List<Response> Responses { get; set; } = [];
        public List<Answer> Answers { get; set; } = [];
    }

    public record User(string Username, string Password);
    public record QuestionType(Guid Id, string Type);
    public record Option(Guid Id, int Order, string Value, string Type);
    public record Question(Guid QuestionID, string QuestionText, bool IsMandatory, Guid QuestionTypeId, int Order, bool Required, List<Option> QuestionOptions);
    public record SurveyConfig(int SurveyType);
    public record SurveyStatus(string Status);
    public record Survey(Guid SurveyID, string Name, string Description, DateTime StartDate, DateTime EndDate, DateTime CreationDate,
        string Status, string Type, SurveyConfig SurveyConfig, SurveyStatus SurveyStatus, List<Question> Questions);
    public record Agent(Guid AgentId, string Name, string Email);
    public record Respondent(Guid RespondentId, string FullName, string Msisdn);
    public record Response(Guid ResponseId, DateTime BeginDate, DateTime EndDate, Guid SurveyID, Guid? AgentID, string? ServiceDescription,
        Guid RespondentID, Respondent? Respondent);
    public record Answer(string? AnswerValue, Guid QuestionID, Guid ResponseID);
    public record Sms(string? Msisdn, string? Msg);
}
