// Stand-in for the monitoring service's REST API, which can't be had here. It serves the calls that
// ServiceCaller, MonitorManager and StepManager make, from the data file named first on the command
// line: dotnet run --project stubs/PrinetraApi -- stubs/PrinetraApi/data.json --urls http://localhost:5080
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;

var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(args[0]), JsonSerializerOptions.Web)!;
// Issued tokens and the user each was issued to; a token not found here gets 401.
var tokens = new ConcurrentDictionary<string, string>();

var app = WebApplication.Create(args.Skip(1).ToArray());

app.Use(async (context, next) =>
{
    if (context.Request.Path != "/oauth/token")
    {
        var header = context.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ") || !tokens.TryGetValue(header.Substring(7), out var username))
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return;
        }
        context.Items["username"] = username;
    }
    await next();
});

// Sign-in is a plain stand-in: passwords are compared as stored, and the Basic client header is not checked.
app.MapPost("/oauth/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var user = data.Users.FirstOrDefault(u => u.Username == form["username"] && u.Password == form["password"]);
    if (form["grant_type"] != "password" || user == null)
    {
        return Results.BadRequest(new { error = "invalid_grant" });
    }
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = user.Username;
    return Results.Ok(new { access_token = token, token_type = "bearer" });
});

app.MapGet("/monitors/all", () => data.Monitors.Select(m => new
{
    m.Id,
    m.Name,
    m.ReadableName,
    m.Threshold,
    m.UnitEntity,
    results = m.Results.Take(1).Select(ResultOut)
}));

app.MapGet("/results", (int monitorid, int limit) =>
    data.Monitors.Where(m => m.Id == monitorid).SelectMany(m => m.Results).Take(limit).Select(ResultOut));

app.MapGet("/steps", (int resultid) =>
    data.Monitors.SelectMany(m => m.Results).Where(r => r.Id == resultid).SelectMany(r => r.Steps ?? []));

app.MapGet("/usermonitors/all", (HttpContext context) =>
    data.UserMonitors.Where(u => u.User.Username == (string)context.Items["username"]!));

app.Run();

// completed is sent as local time in the form that Measurement's DateTime.Parse reads, its age
// counted back from now on each request.
static object ResultOut(Result r) => new
{
    r.Id,
    r.Availability,
    r.ResponseTime,
    completed = DateTime.Now.AddMinutes(-r.AgeMinutes).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
    r.Message
};

record Data(List<User> Users, List<Monitor> Monitors, List<UserMonitor> UserMonitors);
record User(string Username, string Password);
record Unit(int Id, string Value);
record Monitor(int Id, string Name, string? ReadableName, int Threshold, Unit UnitEntity, List<Result> Results);
record Result(int Id, bool Availability, int ResponseTime, double AgeMinutes, string? Message, List<Step>? Steps);
record Step(int Id, string Name, bool Correct, int ResponseTime);
record UserMonitor(int Id, string Url, string Name, UserMonitorUser User);
record UserMonitorUser(int Id, string Email, string Organization, bool Admin, long Created, string Username, bool PushEnabled);
