// Stand-in for the back-end API server (not available here): serves the app's API on loopback.
//
//   dotnet run --project stubs/Api [-- --urls http://127.0.0.1:5080] [--seed seed.json]
var url = Api.ApiServer.DefaultUrl;
var seed = Path.Combine(AppContext.BaseDirectory, "seed.json");
for (var i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--urls") url = args[i + 1];
    if (args[i] == "--seed") seed = args[i + 1];
}

var app = Api.ApiServer.Create(url, seed);
Console.WriteLine($"API stand-in listening on {url}, seeded from {seed}");
app.Run();
