/*
 * Adds the stored JWT as a bearer header to each outgoing request. On a 401 response it shows a
 * login popup on the main thread until the user logs in, then resends the request once with the
 * new token. A static flag shared by all instances lets only one request at a time run this login
 * flow.
 */
using System.Net;
using System.Threading;
using CommunityToolkit.Maui;
using Microsoft.Maui.Controls;
using TicketVerifierApp.Services;
using TicketVerifierApp.ViewModels;

namespace TicketVerifierApp.Handlers;

public class AuthHandler : DelegatingHandler
{
    private readonly IPopupService _popupService;
    private readonly ISettingsService _settings;

    private static int _isLoginPopupOpen;

    public AuthHandler(IPopupService popupService, ISettingsService settings)
    {
        _popupService = popupService;
        _settings = settings;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (!string.IsNullOrWhiteSpace(_settings.JwtToken))
        {
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settings.JwtToken);
        }

        var response = await base.SendAsync(request, cancellationToken);

        if (response.StatusCode != HttpStatusCode.Unauthorized)
        {
            return response;
        }

        // Exchange sets the flag to 1 and returns the old value, so a result of 1 means another
        // request already owns the login flow and this one returns its 401 unchanged.
        if (Interlocked.Exchange(ref _isLoginPopupOpen, 1) == 1)
        {
            return response;
        }

        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                bool loginCompleted = false;
                do
                {
                    var result = await _popupService.ShowPopupAsync<LoginViewModel>(Shell.Current);

                    // Tapping outside the popup, or closing it without a saved token, opens the
                    // popup again.
                    loginCompleted = !result.WasDismissedByTappingOutsideOfPopup &&
                                     !string.IsNullOrWhiteSpace(_settings.JwtToken);
                } while (!loginCompleted);
            });

            response.Dispose();
            var clonedRequest = CloneRequest(request);
            // The copied headers still hold the old token, so the header is set again here.
            clonedRequest.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _settings.JwtToken);
            return await base.SendAsync(clonedRequest, cancellationToken);
        }
        finally
        {
            // Clearing the flag in finally lets a later 401 start the login again, even if the
            // retry throws.
            _isLoginPopupOpen = 0;
        }
    }

    private HttpRequestMessage CloneRequest(HttpRequestMessage request)
    {
        // The clone reuses the same Content object, not a copy of its bytes.
        var clone = new HttpRequestMessage(request.Method, request.RequestUri)
        {
            Content = request.Content,
            Version = request.Version,
        };

        foreach (var header in request.Headers)
        {
            clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
        }

        foreach (var option in request.Options)
        {
            clone.Options.TryAdd(option.Key, option.Value);
        }

        return clone;
    }
}
