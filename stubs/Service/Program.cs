// Stand-in for the app's service and its sign-in service (not reachable here): a small ASP.NET Core
// app for loopback. Users, their trial, their paid receipts and the error reports live in memory for
// as long as it runs. TRIAL_DAYS sets how many days a trial lasts after sign-in (30 unless set).
using System.Collections.Concurrent;
using System.Text.Json;

namespace Service;

public class User
{
    public Guid Id { get; } = Guid.NewGuid();

    public DateTime SignedIn { get; } = DateTime.UtcNow;

    public string DisplayName { get; init; } = "";

    public string Email { get; init; } = "";

    public bool Paid { get; set; }

    public bool Expired => !Paid && DateTime.UtcNow >= SignedIn.AddDays(int.Parse(Environment.GetEnvironmentVariable("TRIAL_DAYS") ?? "30"));

    // The app's UserDescriptor.
    public object Descriptor => new { UserId = Id, Expired, Start = "start", Trial = !Paid, DisplayName, Email };
}

public static class Program
{
    // The values of the app's ResultType.
    private const int Error = 2, None = 3;

    private static readonly string[] Providers = { "Google", "Facebook", "VK" };

    private static readonly ConcurrentDictionary<Guid, User> Users = new();

    private static readonly ConcurrentQueue<string> Reports = new();

    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();

        app.MapGet("/Login/{provider}", (string provider, string? redirect, string? errorRedirect, string? display, string? email) =>
        {
            if (redirect == null || !Providers.Contains(provider, StringComparer.OrdinalIgnoreCase))
            {
                return Results.Redirect(errorRedirect ?? "/");
            }

            var user = new User { DisplayName = display ?? $"{provider} user", Email = email ?? "" };
            Users[user.Id] = user;
            Console.WriteLine($"Service signs in {user.Id} through {provider}");

            return Results.Redirect(redirect.Replace("[userId]", user.Id.ToString()).Replace("[target]", "start")
                .Replace("[exp]", user.Expired.ToString()).Replace("[trial]", (!user.Paid).ToString())
                .Replace("[display]", Uri.EscapeDataString(user.DisplayName)).Replace("[email]", Uri.EscapeDataString(user.Email)));
        });

        app.MapGet("/login/mobile/{id:guid}", (Guid id) => Users.TryGetValue(id, out var user)
            ? Results.Json(new { Type = None, Value = JsonSerializer.Serialize(user.Descriptor) })
            : Results.Json(new { Type = Error }));

        app.MapPost("/landing/appreport", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var report = $"{form["source"]}: {form["data"]}";
            Reports.Enqueue(report);
            Console.WriteLine($"Service gets the error report {report}");
        });

        app.MapPost("/landing/ipn", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();

            if (!Users.TryGetValue(GuidAuth(request), out var user) || string.IsNullOrEmpty(form["receipt"]))
            {
                return Results.BadRequest();
            }

            user.Paid = true;
            Console.WriteLine($"Service takes the receipt {form["receipt"]} (sandbox {form["sandbox"]}) of {user.Id}");
            return Results.Ok();
        });

        app.MapMethods("/{**path}", new[] { "GET", "POST" }, async (HttpRequest request, string path) =>
        {
            if (!Users.TryGetValue(GuidAuth(request), out var user))
            {
                return Results.Unauthorized();
            }

            Console.WriteLine($"Service call {request.Method} /{path} of {user.Id}");

            if (user.Expired)
            {
                return Results.Json(new { expired = true });
            }

            var data = HttpMethods.IsPost(request.Method) ? await new StreamReader(request.Body).ReadToEndAsync() : null;
            return Results.Json(new { user.DisplayName, Device = request.Headers["Device"].ToString(), Version = request.Headers["Version"].ToString(), Path = "/" + path, Data = data });
        });

        return app;
    }

    private static Guid GuidAuth(HttpRequest request) => Guid.TryParse(request.Headers["GuidAuth"], out var id) ? id : Guid.Empty;
}
