using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Radzen;
using RateMyService;
using RateMyService.Pages;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

builder.Services.AddScoped(sp => new HttpClient(new ApiHostHandler(builder.Configuration.GetSection("ApiHosts")) { InnerHandler = new HttpClientHandler() })
{
    BaseAddress = new Uri(builder.HostEnvironment.BaseAddress)
});
builder.Services.AddSingleton<SurveyConfigState>();
builder.Services.AddSingleton<LoginState>();
builder.Services.AddRadzenComponents();

await builder.Build().RunAsync();
