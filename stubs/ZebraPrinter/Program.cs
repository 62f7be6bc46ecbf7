// Stand-in for a Zebra ZPL label printer on the network (a device): listens on 127.0.0.1, answers
// the SGD language query and the ~HS host status query from its state, and appends every label
// (^XA ... ^XZ) it receives to a file.
//
//   ZebraPrinter [--port 9100] [--labels labels.zpl] [--paused] [--head-open] [--paper-out] [--language zpl]
using System.Net;
using System.Net.Sockets;
using System.Text;

var port = 9100;
var labelsFile = "labels.zpl";
var language = "zpl";
bool paused = false, headOpen = false, paperOut = false;
for (var i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--port": port = int.Parse(args[++i]); break;
        case "--labels": labelsFile = args[++i]; break;
        case "--language": language = args[++i]; break;
        case "--paused": paused = true; break;
        case "--head-open": headOpen = true; break;
        case "--paper-out": paperOut = true; break;
        default: Console.Error.WriteLine($"unknown option {args[i]}"); return 2;
    }
}

labelsFile = Path.GetFullPath(labelsFile);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"printer listening on 127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}, labels to {labelsFile}");
var fileLock = new object();

while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

async Task Serve(TcpClient client)
{
    using var _ = client;
    var stream = client.GetStream();
    var pending = new StringBuilder();
    var buffer = new byte[4096];
    try
    {
        int read;
        while ((read = await stream.ReadAsync(buffer)) > 0)
        {
            pending.Append(Encoding.UTF8.GetString(buffer, 0, read));
            foreach (var answer in Process(pending))
            {
                await stream.WriteAsync(Encoding.ASCII.GetBytes(answer));
            }
        }
    }
    catch (IOException)
    {
        // The host went away.
    }
}

// Takes every complete command off the front of the pending text and returns the answers due.
IEnumerable<string> Process(StringBuilder pending)
{
    var answers = new List<string>();
    while (true)
    {
        var text = pending.ToString();
        var getvar = text.IndexOf("! U1 getvar", StringComparison.Ordinal);
        var hostStatus = text.IndexOf("~HS", StringComparison.Ordinal);
        var format = text.IndexOf("^XA", StringComparison.Ordinal);
        var first = new[] { getvar, hostStatus, format }.Where(i => i >= 0).DefaultIfEmpty(-1).Min();
        if (first < 0) break;

        if (first == getvar)
        {
            var end = text.IndexOf('\n', getvar);
            if (end < 0) break;
            var name = text[getvar..end].Split('"').ElementAtOrDefault(1);
            answers.Add(name == "device.languages" ? $"\"{language}\"" : "\"?\"");
            pending.Remove(0, end + 1);
        }
        else if (first == hostStatus)
        {
            answers.Add(HostStatus());
            pending.Remove(0, hostStatus + 3);
        }
        else
        {
            var end = text.IndexOf("^XZ", format, StringComparison.Ordinal);
            if (end < 0) break;
            var label = text[format..(end + 3)];
            lock (fileLock)
            {
                File.AppendAllText(labelsFile, label + "\n");
            }
            Console.WriteLine($"label printed ({label.Length} characters)");
            pending.Remove(0, end + 3);
        }
    }
    return answers;
}

// The three ~HS strings, each framed by STX and ETX: paper out and pause in the first, head up in
// the second.
string HostStatus()
{
    static string Flag(bool on) => on ? "1" : "0";
    return $"\x02" + $"030,{Flag(paperOut)},{Flag(paused)},1245,000,0,0,0,000,0,0,0\x03\r\n"
         + $"\x02" + $"001,0,{Flag(headOpen)},0,0,2,4,0,00000000,1,000\x03\r\n"
         + "\x02" + "1234,0\x03\r\n";
}
