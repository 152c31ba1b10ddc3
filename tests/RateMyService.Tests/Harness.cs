using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using Bunit;
using FormsApi;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Radzen;
using RateMyService.Pages;

namespace RateMyService.Tests;

/// <summary>
/// The forms API stand-in hosted in memory, and a bunit context with the services Program.cs
/// registers: the HttpClient goes through ApiHostHandler and the ApiHosts setting of
/// src/wwwroot/appsettings.json, so that only the mapped hosts reach the stand-in.
/// </summary>
public sealed class Harness : IDisposable
{
    public static readonly Guid Feedback = Guid.Parse("4f00949a-9793-42a5-a1c3-9fc0275c188f");
    public static readonly Guid ShopVisit = Guid.Parse("276d0aa2-32b3-4843-8bc9-a90d9c2f9a25");
    public static readonly Guid[] FeedbackQuestions =
    [
        Guid.Parse("94623af8-ae8f-4eb8-b0e6-1a9faa249b61"), Guid.Parse("d097e492-576c-4882-b1a7-052232037fce"),
        Guid.Parse("dac470bd-6daf-4483-8819-bc40deec96ca"), Guid.Parse("df953f36-6a5c-4286-987c-698c3c0351f5"),
    ];

    private readonly WebApplicationFactory<FormsData> api =
        new WebApplicationFactory<FormsData>().WithWebHostBuilder(host => host.ConfigureLogging(logging => logging.ClearProviders()));
    public BunitContext Ctx { get; } = new();

    static Harness() => BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);

    public Harness()
    {
        Ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        var apiHosts = new ConfigurationBuilder().AddJsonFile(Path.Combine(Wwwroot(), "appsettings.json")).Build().GetSection("ApiHosts");
        Ctx.Services.AddScoped(sp => new HttpClient(new ApiHostHandler(apiHosts) { InnerHandler = new LocalHosts(api.Server.CreateHandler(), Down) })
        {
            BaseAddress = new Uri("http://localhost:5000/")
        });
        Ctx.Services.AddSingleton<SurveyConfigState>();
        Ctx.Services.AddSingleton<LoginState>();
        Ctx.Services.AddRadzenComponents();
    }

    /// <summary>The stand-in's routes, by their last segment, that answer 503 Service Unavailable.</summary>
    public HashSet<string> Down { get; } = [];

    public T Get<T>() where T : notnull => Ctx.Services.GetRequiredService<T>();

    /// <summary>Opens a page through the app's router, as the browser does.</summary>
    public IRenderedComponent<App> Open(string path)
    {
        Get<NavigationManager>().NavigateTo(path);
        return Ctx.Render<App>();
    }

    public string Uri => System.Uri.UnescapeDataString(new Uri(Get<NavigationManager>().Uri).AbsolutePath);
    public string[] Notes => Get<NotificationService>().Messages.Select(m => m.Detail).ToArray();

    /// <summary>Calls the stand-in directly, under its /api prefix.</summary>
    public async Task<T> Call<T>(string path, object? body = null)
    {
        var client = api.CreateClient();
        var response = body == null ? await client.GetAsync("/api/" + path) : await client.PostAsJsonAsync("/api/" + path, body);
        return (await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<T>())!;
    }

    /// <summary>A customer's response to a survey, as DispatchLink and the feedback page store it.</summary>
    public async Task<Guid> Respond(Guid survey, string name, string msisdn, Guid? agent, DateTime begin, params string[] answers)
    {
        var respondent = await Call<Respondent>("Respondent", new { FullName = name, Msisdn = msisdn });
        var response = await Call<Response>("response", new
        {
            BeginDate = begin, EndDate = begin, SurveyID = survey, AgentID = agent, ServiceDescription = "SIM swap", respondent.RespondentId
        });
        for (var i = 0; i < answers.Length; i++)
        {
            await Call<object>("Answer", new { AnswerValue = answers[i], QuestionID = FeedbackQuestions[i], response.ResponseId });
        }
        return response.ResponseId;
    }

    private static string Wwwroot([CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file)!, "../../src/wwwroot");

    public void Dispose()
    {
        Ctx.Dispose();
        api.Dispose();
    }

    /// <summary>
    /// What this machine reaches: the stand-in at localhost:5286 and the app's own files at
    /// localhost:5000; any other host is unreachable.
    /// </summary>
    private class LocalHosts(HttpMessageHandler api, HashSet<string> down) : DelegatingHandler(api)
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            request.RequestUri!.Authority switch
            {
                "localhost:5286" when down.Contains(request.RequestUri.Segments[^1]) =>
                    Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.ServiceUnavailable)),
                "localhost:5286" => base.SendAsync(request, cancellationToken),
                "localhost:5000" => Task.FromResult(new HttpResponseMessage
                {
                    Content = new StreamContent(System.IO.File.OpenRead(Path.Combine(Wwwroot(), request.RequestUri.AbsolutePath.TrimStart('/'))))
                }),
                _ => throw new HttpRequestException("No route to " + request.RequestUri.Host),
            };
    }
}
