// Stand-in for the organiser's ticket server: the three endpoints the app calls, users, gates and
// tickets from data.json beside it, tokens and ticket states held in memory (a restart forgets them).
using System.Text.Json;

namespace TicketServer;

public static class TicketServerApp
{
    public static WebApplication Build(params string[] args)
    {
        var app = WebApplication.Create(args);
        var data = JsonSerializer.Deserialize<Data>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), JsonSerializerOptions.Web)!;
        var tokens = new Dictionary<string, string>();
        var inside = new HashSet<string>();

        string? UserOf(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            lock (tokens)
                return header.StartsWith("Bearer ") && tokens.TryGetValue(header[7..], out var user) ? user : null;
        }

        app.MapPost("api/auth/login", (Credentials credentials) =>
        {
            if (!data.Users.Any(u => u.Username == credentials.Username && u.Password == credentials.Password))
                return Results.BadRequest(new { message = "Nieprawidłowa nazwa użytkownika lub hasło." });
            var token = Guid.NewGuid().ToString("N");
            lock (tokens)
                tokens[token] = credentials.Username;
            return Results.Ok(new { token });
        });

        app.MapGet("api/gates/own", (HttpRequest request) =>
            UserOf(request) is { } user
                ? Results.Ok(data.Gates.Where(g => g.Owner == user).Select(g => new { g.GateNumber, g.Name }))
                : Results.Unauthorized());

        app.MapPost("api/tickets/verify", (HttpRequest request, Verification verification) =>
        {
            if (UserOf(request) is not { } user)
                return Results.Unauthorized();
            if (!data.Tickets.Contains(verification.QrCode))
                return Verified(false, "Nieznany bilet.");
            if (!data.Gates.Any(g => g.GateNumber == verification.GateNumber && g.Owner == user))
                return Verified(false, "To nie jest Twoja bramka.");
            var entering = verification.InputType == "IN";
            // Add fails while the ticket is inside, Remove while it is outside: then nothing flips.
            lock (inside)
                if (!(entering ? inside.Add(verification.QrCode) : inside.Remove(verification.QrCode)))
                    return Verified(false, entering ? "Bilet jest już na terenie." : "Bilet nie jest na terenie.");
            return Verified(true, entering ? "Wejście zarejestrowane." : "Wyjście zarejestrowane.");
        });

        return app;
    }

    static IResult Verified(bool isVerified, string message) => Results.Ok(new { isVerified, message });

    record Data(List<Credentials> Users, List<Gate> Gates, List<string> Tickets);
    record Credentials(string Username, string Password);
    record Gate(string GateNumber, string Name, string Owner);
    record Verification(string QrCode, string GateNumber, string InputType);
}
