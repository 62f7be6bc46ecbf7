// Stand-in for the platform web view behind MAUI's BlazorWebView: serves the host page, the
// framework script and the static assets over HTTP, and carries the WebViewManager's messages to
// and from the browser over a WebSocket, as a platform web view's injected bridge does.
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Dispatcher = Microsoft.AspNetCore.Components.Dispatcher;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Platform;

internal sealed class WebViewHost(BlazorWebView view, IServiceProvider services)
{
    private const string BridgePath = "/_webview/bridge";

    /// <summary>
    /// Defines window.external over a WebSocket before blazor.webview.js runs, queuing both ways
    /// until the socket is open and the receive callback is set.
    /// </summary>
    private const string BridgeScript = """
        <script>
        (function () {
            var socket = new WebSocket((location.protocol === 'https:' ? 'wss://' : 'ws://') + location.host + '/_webview/bridge');
            var outbox = [], inbox = [], receive = null;
            socket.onopen = function () { outbox.forEach(function (m) { socket.send(m); }); outbox = []; };
            socket.onmessage = function (e) { if (receive) receive(e.data); else inbox.push(e.data); };
            window.external = {
                sendMessage: function (m) { if (socket.readyState === 1) socket.send(m); else outbox.push(m); },
                receiveMessage: function (callback) { receive = callback; inbox.forEach(function (m) { callback(m); }); inbox = []; }
            };
        })();
        </script>
        """;

    private WebApplication? _app;
    private SocketWebViewManager? _manager;

    private Uri? _address;

    /// <summary>
    /// The address to serve on: the BLAZORWEBVIEW_URL environment variable, else
    /// http://127.0.0.1:5090/ (port 0 takes a free one).
    /// </summary>
    private static string ConfiguredUrl =>
        Environment.GetEnvironmentVariable("BLAZORWEBVIEW_URL") is { Length: > 0 } url ? url : "http://127.0.0.1:5090/";

    public void Start()
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
        {
            ContentRootPath = AppContext.BaseDirectory,
            WebRootPath = Path.Combine(AppContext.BaseDirectory, Path.GetDirectoryName(view.HostPage) ?? string.Empty),
        });
        builder.WebHost.UseStaticWebAssets();
        builder.WebHost.UseUrls(ConfiguredUrl);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        // The web view lives inside the app: stopping the process is the app's own business.
        builder.Services.AddSingleton<IHostLifetime, EmbeddedLifetime>();
        _app = builder.Build();
        _app.UseWebSockets();
        _app.Map(BridgePath, async context =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }
            await _manager!.AttachAsync(await context.WebSockets.AcceptWebSocketAsync(), context.RequestAborted);
        });
        _app.Map("{**path}", ServeAsync);
        _app.Start();

        var bound = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        _address = new Uri(bound.Replace("localhost", "127.0.0.1").TrimEnd('/') + "/");

        _manager = new SocketWebViewManager(services, UiThread.Dispatcher, _address, _app.Environment.WebRootFileProvider,
            Path.GetFileName(view.HostPage!));
        foreach (var root in view.RootComponents)
        {
            var parameters = root.Parameters is null ? ParameterView.Empty : ParameterView.FromDictionary(root.Parameters);
            _manager.Dispatcher.InvokeAsync(() => _manager.AddRootComponentAsync(root.ComponentType!, root.Selector!, parameters)).Wait();
        }
        _manager.Navigate("/");
    }

    /// <summary>
    /// Returns at once: the manager's disposal needs the UI dispatcher, which is running this call.
    /// </summary>
    public void Stop()
    {
        var (manager, app) = (_manager, _app);
        _ = Task.Run(async () =>
        {
            if (manager is not null) await manager.DisposeAsync();
            if (app is not null) await app.DisposeAsync();
        });
    }

    private async Task ServeAsync(HttpContext context)
    {
        var uri = new Uri(_address!, context.Request.Path.Value + context.Request.QueryString);
        var isNavigation = !Path.HasExtension(context.Request.Path.Value);
        if (!_manager!.TryGetResponse(uri.AbsoluteUri, isNavigation, out var status, out var content, out var headers))
        {
            context.Response.StatusCode = status;
            return;
        }

        context.Response.StatusCode = status;
        foreach (var (name, value) in headers)
        {
            if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
            context.Response.Headers[name] = value;
        }

        await using (content)
        {
            if (context.Response.ContentType?.StartsWith("text/html", StringComparison.OrdinalIgnoreCase) == true)
            {
                var html = await new StreamReader(content).ReadToEndAsync();
                var script = html.IndexOf("<script src=\"_framework/blazor.webview.js\"", StringComparison.OrdinalIgnoreCase);
                await context.Response.WriteAsync(script < 0 ? html : html.Insert(script, BridgeScript));
            }
            else
            {
                await content.CopyToAsync(context.Response.Body);
            }
        }
    }

    /// <summary>
    /// Unlike the host's default console lifetime, this one neither waits for nor acts on Ctrl+C or
    /// a termination signal, so those never stop the web server.
    /// </summary>
    private sealed class EmbeddedLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }

    private sealed class SocketWebViewManager(IServiceProvider provider, Dispatcher dispatcher, Uri appBaseUri,
        IFileProvider fileProvider, string hostPageRelativePath)
        : WebViewManager(provider, dispatcher, appBaseUri, fileProvider, new JSComponentConfigurationStore(), hostPageRelativePath)
    {
        private Channel<string> _outgoing = Channel.CreateUnbounded<string>();
        private WebSocket? _socket;

        public bool TryGetResponse(string uri, bool allowFallbackOnHostPage, out int statusCode, out Stream content,
            out IDictionary<string, string> headers)
            => TryGetResponseContent(uri, allowFallbackOnHostPage, out statusCode, out _, out content, out headers);

        /// <summary>
        /// Serves one page at a time: a newly connected page replaces the older one's socket.
        /// </summary>
        public async Task AttachAsync(WebSocket socket, CancellationToken cancellationToken)
        {
            var previous = Interlocked.Exchange(ref _socket, socket);
            if (previous is not null)
            {
                _outgoing.Writer.TryComplete();
                previous.Abort();
            }
            var outgoing = _outgoing = Channel.CreateUnbounded<string>();
            var sender = SendLoopAsync(socket, outgoing.Reader);

            var buffer = new byte[16 * 1024];
            var message = new MemoryStream();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(buffer, cancellationToken);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage) continue;
                    var text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
                    message.SetLength(0);
                    MessageReceived(appBaseUri, text);
                }
            }
            catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
            {
                // The page went away.
            }
            outgoing.Writer.TryComplete();
            await sender;
            Interlocked.CompareExchange(ref _socket, null, socket);
        }

        private static async Task SendLoopAsync(WebSocket socket, ChannelReader<string> reader)
        {
            try
            {
                await foreach (var message in reader.ReadAllAsync())
                {
                    await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            catch (Exception ex) when (ex is WebSocketException or ObjectDisposedException)
            {
                // The page went away; its remaining messages are dropped with it.
            }
        }

        /// <summary>
        /// A platform web view manager loads the address into its web view; here the address is
        /// only printed, and whichever browser page the user opens there becomes the page.
        /// </summary>
        protected override void NavigateCore(Uri absoluteUri)
            => Console.WriteLine($"Open {absoluteUri} in a browser to see the app.");

        protected override void SendMessage(string message) => _outgoing.Writer.TryWrite(message);
    }
}
