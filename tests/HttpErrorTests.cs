/*
 * Checks how BaseHttpService turns failed requests into error details. A local helper builds the
 * service with the scope's real dependencies but with a client factory on a given handler. Fixed
 * answers cover 401, 403, 400 with a server message and 500. A real handler against a port where
 * nothing listens covers a connection that fails.
 */
using System.Net;
using belvitor.garrono.mobile.Features.Common.Http.Services;
using belvitor.garrono.mobile.Localization.Resources;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Tests;

public class HttpErrorTests : AppTest
{
    [Fact]
    public async Task Failures_map_to_the_unauthorised_message_the_servers_message_or_the_generic_one()
    {
        // Only the factory differs from the app's own setup, so each case exercises the same error
        // mapping the app uses.
        async Task<string?> DetailOf(HttpMessageHandler handler)
        {
            var service = new BaseHttpService(new Factory(handler), Get<AuthenticationStateProvider>(),
                Get<ILogger<BaseHttpService>>(), Get<IStringLocalizer<GlobalResources>>());
            // The payload type does not matter, because every case here must fail and only the
            // error detail is read.
            var result = await service.GetAsync<int>(new Uri("/v1/api/rw/jobs", UriKind.Relative));
            Assert.True(result.IsFailure);
            return result.Error?.Detail;
        }

        const string unauthorised = "Brak uprawnień. Zaloguj się ponownie.";
        const string generic = "Wystąpił błąd podczas komunikacji z serwerem. Spróbuj ponownie.";
        Assert.Equal(unauthorised, await DetailOf(new Answer(HttpStatusCode.Unauthorized)));
        Assert.Equal(unauthorised, await DetailOf(new Answer(HttpStatusCode.Forbidden)));
        // A JSON body with an error detail passes the server's own message through unchanged.
        Assert.Equal("Zła ilość", await DetailOf(new Answer(HttpStatusCode.BadRequest,
            """{"isSuccess":false,"error":{"detail":"Zła ilość"}}""")));
        // A body that is not JSON falls back to the generic message.
        Assert.Equal(generic, await DetailOf(new Answer(HttpStatusCode.InternalServerError, "oops")));
        // A refused connection raises an exception instead of returning a response, yet it maps to
        // the same generic message.
        Assert.Equal(generic, await DetailOf(new SocketsHttpHandler()));
    }

    private sealed class Answer(HttpStatusCode status, string body = "") : HttpMessageHandler
    {
        /// <summary>
        /// Each call returns the fixed status, with the body labelled as UTF-8 JSON whatever it
        /// holds.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            => Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json") });
    }

    /// <summary>
    /// The named client the services ask for, on the given handler; a real handler gets a loopback
    /// port where nothing listens.
    /// </summary>
    private sealed class Factory(HttpMessageHandler handler) : IHttpClientFactory
    {
        /// <summary>
        /// The base address lets the relative jobs Uri resolve; with Answer it is never dialled,
        /// and with the real handler the connection is refused.
        /// </summary>
        public HttpClient CreateClient(string name)
            => new(handler) { BaseAddress = new Uri($"http://127.0.0.1:{PrinterProcess.ClosedPort()}/") };
    }
}
