// Stand-in for Android's main thread: the one dispatcher that device events, broadcasts and the
// BlazorWebView's rendering run on.
using Microsoft.AspNetCore.Components;
using Dispatcher = Microsoft.AspNetCore.Components.Dispatcher;

namespace Platform;

public static class UiThread
{
    /// <summary>
    /// Replaced by a test that renders components on its own renderer's dispatcher.
    /// </summary>
    public static Dispatcher Dispatcher { get; set; } = Dispatcher.CreateDefault();

    /// <summary>
    /// Queues the action on the UI dispatcher without waiting, as Android posts to its main thread.
    /// </summary>
    public static void Post(Action action)
    {
        Dispatcher.InvokeAsync(action).ContinueWith(
            t => Console.Error.WriteLine($"Unhandled exception on the UI thread: {t.Exception}"),
            TaskContinuationOptions.OnlyOnFaulted);
    }
}
