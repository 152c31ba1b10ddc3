/*
 * Renders a login form for username and password and, on submit, posts the credentials as JSON to
 * a remote authentication endpoint, then branches on the route's type segment. A response body of
 * exactly "true" counts as success. For "admin", the username must also appear in a list loaded
 * from AdminList.json before the shared login state is set and the user goes to the root page. For
 * "consulting", the username is matched by name against the agent list, an agent is created when
 * none matches, and navigation goes to that agent's consulting page. Failures raise a four-second
 * error notification.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace RateMyService.Pages;

/// <summary>
/// The {type} segment fills the type parameter; after a successful check only "admin" and
/// "consulting" do anything, and any other value just leaves the page in place.
/// </summary>
[Route("/login/{type}")]

public class Login  : ComponentBase, IDisposable

{
    [Inject]
    private IJSRuntime jsRuntime { get; set; }

    [Inject]
    private HttpClient Http { get; set; }
  
    [Inject]
    private LoginState StateContainer { get; set; }
  

    [Parameter]
    public string type { get; set; }
    /// <summary>
    /// Serves as the form's model and as the JSON body of the authentication post; the inputs write
    /// into this same object.
    /// </summary>
    public class Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }



    }

    /// <summary>
    /// Shape expected from AdminList.json: an object whose Admins array holds usernames. The
    /// initializer keeps the list non-null when that property is absent from the JSON.
    /// </summary>
    public class Admin
    {
        public List<string> Admins { get; set; } = new List<string>();
    }
    /// <summary>
    /// Shape of the records read from and posted to the agent endpoint; ServiceDescription defaults
    /// to "" so a newly built agent posts an empty string rather than null.
    /// </summary>
    public class Agent
    {
        public Guid AgentId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }

        public string ServiceDescription { get; set; } = "";
    }

    [Inject]
    NotificationService NotificationService { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; }

    /// <summary>
    /// One instance for the component's lifetime, so typed values stay in the form after a failed
    /// attempt.
    /// </summary>
    Credentials credentials = new Credentials();

    /// <summary>
    /// CSS classes for the submit button's status span: spinner classes while a submit runs, empty
    /// afterwards, and null before the first submit.
    /// </summary>
    private string spinner;

    /// <summary>
    /// Sequence numbers are fixed literals per call site so the renderer can match elements across
    /// renders; keep them constant when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");

        builder.OpenComponent<RadzenStack>(2);
        builder.AddAttribute(3, "AlignItems", AlignItems.Center);
        builder.AddAttribute(4, "Class", "rz-mx-auto rz-my-12");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(logo =>
        {
            logo.OpenComponent<RadzenImage>(6);
            logo.AddAttribute(7, "Path", "./company-logo.png");
            logo.AddAttribute(8, "Style", "width: 10rem;");
            logo.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "row m-1");
        builder.AddMarkupContent(12, "<div class=\"col\"></div>");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "col-md-4 col-sm-12 rz-shadow-4 mt-1 p-5");

        builder.OpenComponent<EditForm>(15);
        builder.AddAttribute(16, "Model", credentials);
        builder.AddAttribute(17, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSubmit));
        // The EditContext passed in is not used; the inputs bind straight to the credentials
        // fields.
        builder.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            form.AddMarkupContent(19, "<div class=\"row text-center mb-2 \"><div class=\"row mb-1 text-center shadow-sm\"><h4><span class=\"badge bg-primary p2\"><p>Rate my service</p></span></h4></div></div>");

            form.OpenElement(20, "div");
            form.AddAttribute(21, "class", "row mb-2");
            form.AddMarkupContent(22, "<label class=\"form-label\">Username</label>");
            form.OpenComponent<InputText>(23);
            form.AddAttribute(24, "id", "fullname");
            form.AddAttribute(25, "class", "form-control");
            form.AddAttribute(26, "autocomplete", "off");
            // Value, ValueChanged and ValueExpression together are the expanded form of a two-way
            // bind; ValueExpression lets the input locate its field in the form's EditContext.
            form.AddAttribute(27, "Value", credentials.Username);
            form.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => credentials.Username = value));
            form.AddAttribute(29, "ValueExpression", (Expression<Func<string>>)(() => credentials.Username));
            form.CloseComponent();
            form.CloseElement();

            form.OpenElement(31, "div");
            form.AddAttribute(32, "class", "row mb-2");
            form.AddMarkupContent(33, "<label class=\"form-label\">Password</label>");
            form.OpenComponent<RadzenPassword>(34);
            form.AddAttribute(35, "Value", credentials.Password);
            form.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => credentials.Password = value));
            form.AddAttribute(37, "ValueExpression", (Expression<Func<string>>)(() => credentials.Password));
            form.CloseComponent();
            form.CloseElement();

            form.OpenComponent<RadzenStack>(39);
            form.AddAttribute(40, "AlignItems", AlignItems.Center);
            form.AddAttribute(41, "Class", "rz-mx-auto rz-my-12");
            form.AddAttribute(42, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenElement(43, "button");
                actions.AddAttribute(44, "class", "btn btn-primary text-light");
                actions.AddAttribute(45, "type", "submit");
                actions.OpenElement(46, "span");
                // With an empty or null spinner this renders class " ", so the span shows nothing.
                actions.AddAttribute(47, "class", spinner + " ");
                actions.AddAttribute(48, "role", "status");
                actions.AddAttribute(49, "aria-hidden", "true");
                actions.CloseElement();
                actions.AddMarkupContent(50, "\r\n                  Submit Form\r\n                ");
                actions.CloseElement();
            }));
            form.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.AddMarkupContent(51, "<div class=\"col\"></div>");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(53, "<div class=\"row p-2\"><div class=\"col-12 text-center\"><h6 class>Copyright © 2023 — Northwind Communications</h6></div></div>");
    }

    /// <summary>
    /// Runs on every submit without validation; the flow awaits each request in turn and shows a
    /// notification or navigates depending on the results.
    /// </summary>
    async Task HandleSubmit()
    {
        spinner = "spinner-border spinner-border-sm";



        // The body is read whatever the status code, and any body other than the exact text "true"
        // (for example "True" or a quoted "\"true\"") falls through to the wrong-password branch.
        string response = await (await Http.PostAsJsonAsync("https://applications.example/FormsApiGateway/ActiveDirectoryAuth", credentials)).Content.ReadAsStringAsync();

        if (response == "true")
        {

            if (type == "admin")
            {
                // A relative path, resolved against the HttpClient's base address.
                Admin adminList = await Http.GetFromJsonAsync<Admin>("AdminList.json");

                // Exact, case-sensitive match; FirstOrDefault yields null when the username is not
                // listed, which leads to Access Denied.
                var admin = adminList.Admins.Where(a => a == credentials.Username).FirstOrDefault();
                if (admin != null)
                {
                    StateContainer.LoggedIn = true;
                    // forceLoad false keeps this a client-side navigation, so the in-memory login
                    // state survives.
                    Navigation.NavigateTo("/", false);

                }
                else
                {
                    NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error!", Detail = "Access Denied", Duration = 4000 });

                }
            }
            else if (type == "consulting")
            {
                StateContainer.LoggedIn = true;


                // Loads every agent and takes the first whose Name equals the username,
                // case-sensitively.
                Agent agent = (await Http.GetFromJsonAsync<List<Agent>>("https://applications.example/FormsApiGateway/Agent")).Where(a => a.Name == credentials.Username).FirstOrDefault();

                if (agent != null)
                {
                    Navigation.NavigateTo("/consulting/" + agent.AgentId.ToString(), false);
                }
                else
                {
                    // The username fills both Name and Email; AgentId stays Guid.Empty, and the id
                    // used for navigation comes from the agent the server returns.
                    Agent newAgent = new Agent { Name = credentials.Username, Email = credentials.Username };
                    var agentResponse = await Http.PostAsJsonAsync("https://applications.example/FormsApiGateway/Agent", newAgent);
                    Agent savedAgent = await agentResponse.Content.ReadFromJsonAsync<Agent>();
                    Navigation.NavigateTo("/consulting/" + savedAgent.AgentId.ToString(), false);

                }
            }
        }
        else
        {
            NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error!", Detail = "Incorrect username or password", Duration = 4000 });


        }
        spinner = string.Empty;


    }




    protected async override Task OnInitializedAsync()
    {

        // Re-renders this page whenever the shared login state reports a change.
        StateContainer.OnChange += StateHasChanged;
    }
    public void Dispose()
    {
        // Removes the handler so the shared state no longer holds this disposed component.
        StateContainer.OnChange -= StateHasChanged;
    }
}
