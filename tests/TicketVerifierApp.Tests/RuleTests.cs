/*
 * Checks the pieces the job tests rest on, one at a time: the status converters, the width
 * behavior, AuthHandler's resend after a 401 and ApiClient's error mapping. The HTTP tests use
 * their own fake handler instead of the server, so each test decides every reply and records what
 * was sent. A hand-held popup service lets the test choose when the login popup closes. Together
 * these let the tests assert call order, headers and addresses exactly.
 */
using System.Globalization;
using System.Net;
using CommunityToolkit.Maui;
using TicketVerifierApp.Behaviors;
using TicketVerifierApp.Converters;
using TicketVerifierApp.Handlers;
using TicketVerifierApp.Services;

namespace TicketVerifierApp.Tests;

/// <summary>The rules and error paths the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void Converters_TakeOnlyABoxedTrueAsTrue()
    {
        var culture = CultureInfo.InvariantCulture;
        // False, null and the string "True" all count as not true; only a boxed bool true gives
        // the tick and green.
        foreach (var value in new object?[] { false, null, "True" })
        {
            Assert.Equal("❌", new BoolToStatusIconConverter().Convert(value!, typeof(string), null!, culture));
            Assert.Equal(Colors.Red, new BoolToColorConverter().Convert(value!, typeof(Color), null!, culture));
        }
        Assert.Equal("✅", new BoolToStatusIconConverter().Convert(true, typeof(string), null!, culture));
        Assert.Equal(Colors.Green, new BoolToColorConverter().Convert(true, typeof(Color), null!, culture));

        var inverse = new InverseBoolConverter();
        Assert.Equal(false, inverse.Convert(true, typeof(bool), null!, culture));
        Assert.Equal(true, inverse.ConvertBack(false, typeof(bool), null!, culture));
        // Null converts to false, the same as true does, so a missing value is not inverted into
        // true.
        Assert.Equal(false, inverse.Convert(null!, typeof(bool), null!, culture));
    }

    /// <summary>
    /// Gives the behavior a binding context whose Width property ViewModelTargetProperty can name.
    /// </summary>
    public class Target
    {
        public double Width { get; set; }
    }

    [Fact]
    public void BindScreenWidthBehavior_WritesOnlyALaidOutWidth()
    {
        var target = new Target();
        var page = new ContentPage { BindingContext = target };
        page.Behaviors.Add(new BindScreenWidthBehavior { ViewModelTargetProperty = "Width" });
        // Nothing is written before the page is laid out.
        Assert.Equal(0, target.Width);

        ((IView)page).Arrange(new Rect(0, 0, 360, 640));
        Assert.Equal(360, target.Width);

        // This binding context has no Width property; arranging the page must not throw, which is
        // all this part checks.
        var other = new ContentPage { BindingContext = new object() };
        other.Behaviors.Add(new BindScreenWidthBehavior { ViewModelTargetProperty = "Width" });
        ((IView)other).Arrange(new Rect(0, 0, 360, 640));
    }

    /// <summary>
    /// Records every request in Sent and answers each with the status that reply picks for it,
    /// always with the same body.
    /// </summary>
    class Replies(Func<HttpRequestMessage, HttpStatusCode> reply, string body = "") : HttpMessageHandler
    {
        public readonly List<HttpRequestMessage> Sent = new();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            Sent.Add(request);
            return Task.FromResult(new HttpResponseMessage(reply(request)) { Content = new StringContent(body) });
        }
    }

    /// <summary>
    /// Passed with false, it reports the login popup closed normally rather than tapped away.
    /// </summary>
    record Closed(bool WasDismissedByTappingOutsideOfPopup) : IPopupResult;

    class LoginPopup : IPopupService
    {
        /// <summary>
        /// Every ShowPopupAsync call returns this one task, so the handler waits until the test
        /// completes it; ClosePopupAsync does nothing.
        /// </summary>
        public readonly TaskCompletionSource<IPopupResult> Result = new();

        public Task<IPopupResult> ShowPopupAsync<TViewModel>(Shell shell, PopupOptions? options = null) => Result.Task;

        public Task ClosePopupAsync(Shell shell) => Task.CompletedTask;
    }

    [Fact]
    public async Task AuthHandler_AttachesTheToken_AndAfterA401ResendsOnceWithTheNewOne()
    {
        Host.Phone.Start(); // the handler shows its popup on the app's main thread
        var settings = new SettingsService { JwtToken = "old" };
        var popup = new LoginPopup();
        // The server accepts only the token new, so every request still carrying old gets a 401.
        var server = new Replies(r => r.Headers.Authorization?.Parameter == "new" ? HttpStatusCode.OK : HttpStatusCode.Unauthorized);
        var client = new HttpClient(new AuthHandler(popup, settings) { InnerHandler = server });

        // Not awaited: this request gets a 401 and then waits on the popup.
        var first = client.GetAsync("http://server/a");
        // While that popup is open, a second 401 goes straight back to its caller without waiting
        // or being resent.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("http://server/b")).StatusCode);
        settings.JwtToken = "new";
        popup.Result.SetResult(new Closed(false));

        Assert.Equal(HttpStatusCode.OK, (await first).StatusCode);
        // Trace: a with old gets 401, b with old gets 401, then a is resent once with new and gets
        // 200, three requests in all.
        Assert.Equal(["old", "old", "new"], server.Sent.Select(r => r.Headers.Authorization!.Parameter));
        Assert.Equal("http://server/a", server.Sent[2].RequestUri!.ToString());
    }

    [Fact]
    public async Task ApiClient_ThrowsWithTheServersMessage_AndAnnouncesA401()
    {
        var settings = new SettingsService { ApiUrl = "http://server/api" };
        // The lambda reads status each time it replies, so changing it below changes the later
        // answers.
        var status = HttpStatusCode.BadRequest;
        var server = new Replies(_ => status, """{"message":"Zły login"}""");
        var client = new ApiClient(new HttpClient(server), settings);
        // A 400 whose JSON body carries message raises HttpRequestException with that text, and
        // the relative path gates is joined under the /api base.
        Assert.Equal("Zły login", (await Assert.ThrowsAsync<HttpRequestException>(() => client.GetAsync<object>("gates"))).Message);
        Assert.Equal("http://server/api/gates", server.Sent[0].RequestUri!.ToString());

        var unauthorized = false;
        MessagingCenter.Subscribe<ApiClient>(this, "Unauthorized", _ => unauthorized = true);
        status = HttpStatusCode.Unauthorized;
        // Off the test's context: the apps of earlier tests hear the message too, and their popups stay open.
        await Task.Run(() => Assert.ThrowsAsync<UnauthorizedAccessException>(() => client.PostAsync<object>("x", new { })));
        Assert.True(unauthorized);

        // A whitespace-only address makes the next call throw InvalidOperationException.
        settings.ApiUrl = " ";
        await Assert.ThrowsAsync<InvalidOperationException>(() => client.GetAsync<object>("gates"));
    }
}
