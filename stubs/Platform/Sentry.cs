// Stand-in for Sentry.Maui, which is not served for plain net10.0: UseSentry builds the options and
// keeps them in the container; nothing is sent anywhere.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Sentry.Maui
{
    public class SentryMauiOptions : SentryOptions
    {
    }

    public static class SentryMauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseSentry(this MauiAppBuilder builder, Action<SentryMauiOptions> configureOptions)
        {
            var options = new SentryMauiOptions();
            configureOptions(options);
            builder.Services.AddSingleton<SentryOptions>(options);
            return builder;
        }
    }
}
