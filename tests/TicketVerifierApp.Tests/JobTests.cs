/*
 * Drives the app as a new user through each job: first start, login and logout, API address, gate
 * choice, ticket scans and history. Each test types screen commands into a host Phone and waits
 * for the Polish screen text to appear. Every test first goes through Harness, which wipes the
 * saved settings and walks to the login popup or the main page. Tests that start a second Phone in
 * the same test check what the first one saved. The tests run one after another because they share
 * the settings folder and the server.
 */
using TicketVerifierApp.Host;
using TicketVerifierApp.Services;
using TicketVerifierApp.ViewModels;
using static TicketVerifierApp.Tests.Harness;

namespace TicketVerifierApp.Tests;

/// <summary>Each job as a new user does it, on the host stand-in against the server stand-in.</summary>
public class JobTests
{
    /// <summary>
    /// Screen text puts a label and its value on separate lines, so expected strings join them with
    /// the platform's line break.
    /// </summary>
    static readonly string NL = Environment.NewLine;

    [Fact]
    public void StartUp_AsksForAddressThenLogin_ThenOpensMainPageWithBothSaved()
    {
        LoggedIn("jan", "jan123");

        // A second Phone starts without clearing the data folder, so it reads the saved address
        // and login and opens straight on the main page.
        Assert.StartsWith(Main, Phone.Start().Settle());
    }

    [Fact]
    public void ApiAddress_FromMenu_AsksAgainWhileBlank_AndIsKept()
    {
        var phone = LoggedIn("jan", "jan123");
        phone.Type("m3");
        phone.WaitFor("Adres API:");
        // Field 1 gets a whitespace-only address, and saving it must leave the address page open.
        phone.Type("1  ", "2");
        Assert.Contains("Adres API:", phone.Settle());

        // The trailing slash is kept as typed, and the fresh start below finds it in the address
        // field.
        phone.Type("1 " + Url + "/", "2");
        Assert.StartsWith(Main, phone.Settle());
        phone = Phone.Start();
        phone.Type("m3");
        phone.WaitFor(Url + "/");
    }

    [Fact]
    public void Login_ShowsErrorsAndStays_ThenShowsTheUser()
    {
        var phone = AtLogin();
        phone.Type("3");
        phone.WaitFor("Podaj nazwę użytkownika i hasło.");
        phone.Type("1 jan", "2 złe", "3");
        phone.WaitFor("Nieprawidłowa nazwa użytkownika lub hasło.");

        // Field 1 still holds jan from the failed try, so only the password is retyped.
        phone.Type("2 jan123", "3");
        phone.WaitFor($"Zalogowany: {NL}jan");
    }

    [Fact]
    public void Logout_ClearsSettings_AndLoginStaysUntilAnotherUserSignsIn()
    {
        var phone = LoggedIn("jan", "jan123");
        phone.Type("m4");
        phone.WaitFor("Zaloguj");
        // Logout deletes the whole settings file, not just the token.
        Assert.False(File.Exists(SettingsFile));
        phone.Type("outside");
        Assert.Contains("Zaloguj", phone.Settle());

        // Option 4 of the login popup opens the address page, which leads back to login once
        // saved.
        phone.Type("4");
        phone.WaitFor("Adres API:");
        phone.Type("1 " + Url, "2");
        phone.WaitFor("Zaloguj");
        phone.Type("1 anna", "2 anna123", "3");
        Assert.Contains($"Zalogowany: {NL}anna", phone.WaitFor(Main));
    }

    [Fact]
    public void ExpiredSession_ShowsLogin_ThenResendsTheCall()
    {
        var phone = LoggedIn("jan", "jan123");
        // The restarted server has forgotten jan's token. The gates call therefore gets a 401 and
        // shows login, and after signing in the same call is sent again and the gates appear.
        RestartServer();
        phone.Type("m2");
        phone.WaitFor("Zaloguj");

        phone.Type("1 jan", "2 jan123", "3");
        phone.WaitFor("Brama Północna");

        // A 401 that gets past AuthHandler: back to MainPage under a login popup that can't be tapped away.
        phone.Type("outside", "2");
        phone.WaitFor("Tu będzie historia skanów");
        // The concrete type is needed because the message is keyed to the sender type ApiClient,
        // the same key RuleTests subscribes to.
        var apiClient = (ApiClient)phone.App.Services.GetRequiredService<IApiClient>();
        phone.Shell.Dispatcher.Dispatch(() => MessagingCenter.Send(apiClient, "Unauthorized"));
        phone.WaitFor("Zaloguj");
        phone.Type("outside", "1 jan", "2 jan123", "3");
        phone.WaitFor(Main);
    }

    [Fact]
    public void ChooseGate_ListsOwnGates_NeedsAChoice_AndIsKept()
    {
        var phone = LoggedIn("jan", "jan123");
        phone.Type("m2");
        // The list holds jan's gates and must leave out Wejście VIP.
        Assert.DoesNotContain("Wejście VIP", phone.WaitFor("Brama Północna"));
        // Confirming with no gate chosen keeps the chooser open.
        phone.Type("3");
        Assert.Contains("Wybierz bramkę:", phone.Settle());

        phone.Type("1 2", "3");
        Assert.Contains($"Bramka: {NL}Brama Południowa", phone.WaitFor(Main));
        Phone.Start().WaitFor($"Bramka: {NL}Brama Południowa");
    }

    [Fact]
    public void Verify_NeedsAGate_ThenChecksEntriesAndExits()
    {
        var phone = LoggedIn("jan", "jan123");
        // Scanning before any gate is chosen is refused with a message and sends no scan.
        phone.Type("scan BILET-001");
        phone.WaitFor("Najpierw wybierz bramkę.");
        phone.Type("m2");
        phone.WaitFor("Brama Północna");
        phone.Type("1 1", "3");
        phone.WaitFor(Main);

        phone.Type("scan BILET-001");
        phone.WaitFor($"✅{NL}Wejście zarejestrowane.");
        // A second entry of the same ticket is refused while it is inside; setting field 1 to OUT
        // makes the next scan an exit.
        phone.Type("scan BILET-001");
        phone.WaitFor($"❌{NL}Bilet jest już na terenie.");
        phone.Type("1 OUT", "scan BILET-001");
        phone.WaitFor($"✅{NL}Wyjście zarejestrowane.");
        phone.Type("scan NIEZNANY");
        phone.WaitFor($"❌{NL}Nieznany bilet.");
        Assert.Equal(100, phone.App.Services.GetRequiredService<MainViewModel>().IconSize);
    }

    [Fact]
    public void History_OpensFromMainPage_AndBackReturns()
    {
        var phone = LoggedIn("jan", "jan123");
        phone.Type("2");
        phone.WaitFor("Tu będzie historia skanów");

        phone.Type("back");
        phone.WaitFor(Main);
    }
}
