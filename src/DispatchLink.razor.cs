/*
 * Lets an agent register a customer for a survey and send them a feedback link by SMS. The form
 * binds three text fields to responseGenerate. HandleSubmit posts a respondent, uses the returned
 * RespondentId to post a response for the route's SurveyID and AgentId, builds a link from the
 * returned ResponseId and the customer's name, and posts that link with the phone number to the
 * notification endpoint. Each call needs the previous reply, so the order is fixed. Submitted and
 * spinner disable the button and show a spinner meanwhile, and a notification reports the outcome.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;
using System.Net.Http.Json;

namespace RateMyService.Pages;
/// <summary>
/// Both segments must parse as Guids for the route to match; the Guid.Empty default is overwritten
/// by the router.
/// </summary>
[Route("/dispatchLink/{SurveyID:guid}/{AgentId:guid}")]
public class DispatchLink : ComponentBase
{
    [Parameter]
    public Guid SurveyID { get; set; } = Guid.Empty;
    [Parameter]
    public Guid? AgentId { get; set; }
    [Inject]
    private HttpClient Http { get; set; } = default!;
    [Inject]
    private NotificationService NotificationService { get; set; } = default!;
    /// <summary>
    /// EditForm model; replaced with a fresh instance after each submit, which clears the fields.
    /// </summary>
    private ResponseGenerate responseGenerate = new ResponseGenerate();
    [Inject]
    private NavigationManager Navigation { get; set; } = default!;
    /// <summary>
    /// Shown in the alert under the form; it stays null, leaving an empty paragraph, until a submit
    /// gets as far as creating a response, and it is not cleared afterwards.
    /// </summary>
    public string? link;

    /// <summary>
    /// Bound to the button's disabled attribute so a second submit cannot start while the calls are
    /// in flight.
    /// </summary>
    private bool Submitted = false;
    private string? spinner;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");
        builder.OpenComponent<RadzenStack>(2);
        builder.AddAttribute(3, "AlignItems", AlignItems.Center);
        builder.AddAttribute(4, "Class", "rz-mx-auto rz-my-12");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<RadzenImage>(6);
            stack.AddAttribute(7, "Path", "./etl-logo.png");
            stack.AddAttribute(8, "Style", "width: 10rem;");
            stack.CloseComponent();
        }));
        builder.CloseComponent();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "row m-1");
        builder.AddMarkupContent(11, "<div class=\"col\"><div class=\"list-group text-center\"><a href=\"/login/admin\" class=\"list-group-item list-group-item-action rz-border-radius-0\">Logout</a></div></div>");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "col-md-6 col-sm-12 rz-shadow-2 m-4 p-4");
        builder.AddMarkupContent(14, "<div class=\"row\"><div class=\"col-12 text-center\"><h4>Rate my service</h4></div></div>");
        builder.OpenComponent<EditForm>(15);
        builder.AddAttribute(16, "Model", responseGenerate);
        // OnSubmit calls HandleSubmit without running EditContext validation; only the browser's
        // required attributes stop empty fields.
        builder.AddAttribute(17, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSubmit));
        builder.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
        {
            form.OpenElement(19, "div");
            form.AddAttribute(20, "class", "mb-3");
            form.AddMarkupContent(21, "<label class=\"form-label\">Customer's Full Names</label>");
            form.OpenComponent<InputText>(22);
            form.AddAttribute(23, "id", "fullname");
            form.AddAttribute(24, "class", "form-control");
            form.AddAttribute(25, "autocomplete", "off");
            form.AddAttribute(26, "required", true);
            form.AddAttribute(27, "DisplayName", "Hello");
            // Value, ValueChanged and ValueExpression together are what bind-Value expands to; the
            // expression identifies the field to the EditContext.
            form.AddAttribute(28, "Value", responseGenerate.FullName);
            form.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => responseGenerate.FullName = value));
            form.AddAttribute(30, "ValueExpression", (Expression<Func<string>>)(() => responseGenerate.FullName));
            form.CloseComponent();
            form.CloseElement();

            form.OpenElement(31, "div");
            form.AddAttribute(32, "class", "mb-3");
            form.AddMarkupContent(33, "<label class=\"form-label\">Customer's Msisdn</label>");
            form.OpenComponent<InputText>(34);
            form.AddAttribute(35, "id", "msisdn");
            form.AddAttribute(36, "class", "form-control");
            form.AddAttribute(37, "autocomplete", "off");
            form.AddAttribute(38, "required", true);
            form.AddAttribute(39, "Value", responseGenerate.Msisdn);
            form.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => responseGenerate.Msisdn = value));
            form.AddAttribute(41, "ValueExpression", (Expression<Func<string>>)(() => responseGenerate.Msisdn));
            form.CloseComponent();
            form.CloseElement();

            form.OpenElement(42, "div");
            form.AddAttribute(43, "class", "mb-3");
            form.AddMarkupContent(44, "<label for=\"exampleFormControlInput1\" class=\"form-label\">Service Description</label>");
            form.OpenComponent<InputText>(45);
            form.AddAttribute(46, "class", "form-control");
            form.AddAttribute(47, "id", "description");
            form.AddAttribute(48, "autocomplete", "off");
            form.AddAttribute(49, "required", true);
            form.AddAttribute(50, "Value", responseGenerate.ServiceDescription);
            form.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => responseGenerate.ServiceDescription = value));
            form.AddAttribute(52, "ValueExpression", (Expression<Func<string?>>)(() => responseGenerate.ServiceDescription));
            form.CloseComponent();
            form.CloseElement();

            form.OpenElement(53, "button");
            form.AddAttribute(54, "class", "btn btn-primary");
            form.AddAttribute(55, "type", "submit");
            form.AddAttribute(56, "disabled", Submitted);
            form.OpenElement(57, "span");
            // Null or empty gives the span no visible class; HandleSubmit sets the small spinner
            // classes while busy.
            form.AddAttribute(58, "class", spinner);
            form.AddAttribute(59, "role", "status");
            form.AddAttribute(60, "aria-hidden", "true");
            form.CloseElement();
            form.AddMarkupContent(61, "\r\n          Submit Form\r\n        ");
            form.CloseElement();

            form.OpenElement(62, "div");
            form.AddAttribute(63, "class", "alert alert-warning alert-dismissible fade show mt-3");
            form.AddAttribute(64, "role", "alert");
            form.OpenElement(65, "p");
            form.AddContent(66, link);
            form.CloseElement();
            form.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(67, "<div class=\"col\"></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(68, "<div class=\"row\"><div class=\"col-12 text-center\"><h6 class=\"display-6\"></h6>Copyright © 2023 — Northwind Mobile</div></div>");
    }

    private async Task HandleSubmit()
    {
        // Because the handler is async, Blazor re-renders at the first await that yields, so the
        // disabled button and spinner appear before the first POST completes.
        Submitted = true;
        spinner = "spinner-border spinner-border-sm";
        //send message , add consultant if exists
        responseGenerate.Msisdn = "266" + responseGenerate.Msisdn;
        // Before any call, the fixed 266 prefix is prepended to the typed number, so 5012345 is
        // posted as 2665012345; success stays false unless every step below completes and the
        // gateway replies true.
        var success = false;
        try
        {
            //create respondent
            var respondent = new Respondent
            {
                FullName = responseGenerate.FullName,
                Msisdn = responseGenerate.Msisdn
            };
            //createRespondent
            var respondentResponse = await Http
                .PostAsJsonAsync("https://forms.northwind.example/FormsApiGateway/Respondent", respondent);
            // EnsureSuccessStatusCode throws on a non-2xx status, which jumps to the catch; the
            // RespondentId read here is required by the response posted next.
            var respondentResponseMap = await respondentResponse.EnsureSuccessStatusCode().Content
                .ReadFromJsonAsync<Respondent>();
            //createResponse
            var data = new Response
            {
                BeginDate = DateTime.Now,
                EndDate = DateTime.Now,
                SurveyID = SurveyID,
                ServiceDescription = responseGenerate.ServiceDescription,
                AgentID = AgentId,
                RespondentID = respondentResponseMap!.RespondentId
            };
            //create response
            var httpResponse = await Http
                .PostAsJsonAsync("https://forms.northwind.example/FormsApiGateway/response", data);
            // The ResponseId from this reply goes into the link, so the response must exist before
            // the SMS text can be built.
            var httpResponseMap = await httpResponse.EnsureSuccessStatusCode().Content
                .ReadFromJsonAsync<Response>();
            // Split(' ', 2) cuts the name at its first space only and each part is URL-escaped, so
            // the name A B C yields BaseUri + feedback/{SurveyID}/{ResponseId}/A/B%20C, while a
            // one-word name yields one segment; link is set before sending and stays visible even
            // if sending fails.
            link = $"{Navigation.BaseUri}feedback/{SurveyID}/{httpResponseMap!.ResponseId}/{string.Join('/', responseGenerate.FullName.Split(' ', 2).Select(Uri.EscapeDataString))}";
            //send sms
            var message = new SmsPayload
            {
                Msisdn = responseGenerate.Msisdn,
                Msg = link
            };
        
            var notificationResponse = await Http.PostAsJsonAsync("https://forms.northwind.example/FormsApiGateway/Notification", message);

            // The reply body is read as a boolean, so an HTTP success with a false body still
            // counts as not sent.
            success = await notificationResponse.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<Boolean>();
        }
        catch (Exception)
        {
            // A failed call, an error status or an unreadable reply leaves success false: not sent.
        }
        if (success)
        {
            NotificationService.Notify(new NotificationMessage
            {Severity=NotificationSeverity.Success,
                Summary="Success",
                Detail="Sms sent!",
                Duration=4000 });
        }
        else
        {
            NotificationService.Notify(new NotificationMessage
            {
                Severity = NotificationSeverity.Error,
                Summary = "Error",
                Detail = "Sent Error!",
                Duration = 4000
            });
        }
        // Runs after both outcomes, so the button is re-enabled and the form cleared whether or
        // not the SMS went out.
        Submitted = false;
        spinner = string.Empty;
        responseGenerate = new ResponseGenerate();
    }
    public class Agent
    {
        public Guid AgentId { get; set; }
        public string Name { get; set; } = default!;
        public string Email { get; set; } = default!;
    }
    /// <summary>
    /// FullName and Msisdn are declared non-null but hold null until their fields are typed into.
    /// </summary>
    public class ResponseGenerate
    {
        public string FullName { get; set; } = default!;
        public string Msisdn { get; set; } = default!;
        public string? ServiceDescription { get; set; }
    }
    /// <summary>
    /// JSON body of the notification post: the prefixed number and the link as message text.
    /// </summary>
    public class SmsPayload
    {
        public string Msisdn { get; set; } = default!;
        public string Msg { get; set; } = default!;
    }
    public class Respondent
    {
        public Guid RespondentId { get; set; }
        public string FullName { get; set; } = default!;
        public string Msisdn { get; set; } = default!;
    }
    /// <summary>
    /// Serves as both the posted body and the reply shape; ResponseId is Guid.Empty when posting,
    /// and the value read back is the one used in the link.
    /// </summary>
    public class Response
    {
        public Guid ResponseId { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public Guid SurveyID { get; set; }
        public Guid? AgentID { get; set; }
        public string? ServiceDescription { get; set; }
        public Guid RespondentID { get; set; }
    }
}
