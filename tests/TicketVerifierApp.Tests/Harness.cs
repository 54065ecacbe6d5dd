using Microsoft.AspNetCore.Builder;
using TicketServer;
using TicketVerifierApp.Host;

// One app runs at a time, as on a phone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TicketVerifierApp.Tests;

/// <summary>Starts the server stand-in and the app on the host stand-in, and walks a new user to a state.</summary>
static class Harness
{
    public const string Main = "== Weryfikacja biletów ==";
    static readonly string DataHome = Path.Combine(Path.GetTempPath(), $"ticketverifier-tests-{Environment.ProcessId}");
    static WebApplication _server = StartServer("http://127.0.0.1:0");

    public static string Url => _server.Urls.First();
    public static string SettingsFile => Path.Combine(DataHome, "TicketVerifierApp", "settings.json");

    static Harness() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);

    static WebApplication StartServer(string url)
    {
        var server = TicketServerApp.Build("--urls", url, "--Logging:LogLevel:Default", "Warning");
        server.StartAsync().Wait();
        return server;
    }

    /// <summary>Stops the server and starts it again at the same address: it forgets every token.</summary>
    public static void RestartServer()
    {
        var url = Url;
        _server.StopAsync().Wait();
        _server = StartServer(url);
    }

    /// <summary>A first start with no settings, the API address saved, then the login popup.</summary>
    public static Phone AtLogin()
    {
        if (Directory.Exists(DataHome))
            Directory.Delete(DataHome, true);
        var phone = Phone.Start();
        phone.WaitFor("Adres API:");
        phone.Type("1 " + Url, "2");
        phone.WaitFor("Zaloguj");
        return phone;
    }

    public static Phone LoggedIn(string user, string password)
    {
        var phone = AtLogin();
        phone.Type("1 " + user, "2 " + password, "3");
        phone.WaitFor(Main);
        return phone;
    }

    public static void Type(this Phone phone, params string[] lines)
    {
        foreach (var line in lines)
            phone.Input(line);
    }

    public static string WaitFor(this Phone phone, string text)
    {
        var screen = phone.Screen();
        for (var i = 0; i < 200 && !screen.Contains(text); i++)
        {
            Thread.Sleep(50);
            screen = phone.Screen();
        }
        Assert.Contains(text, screen);
        return screen;
    }
}
