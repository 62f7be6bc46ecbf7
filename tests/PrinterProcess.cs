using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Tests;

/// <summary>
/// stubs/ZebraPrinter started on a free loopback port with the given flags.
/// </summary>
public sealed class PrinterProcess : IDisposable
{
    private readonly Process _process;
    private readonly string _labels = Path.Combine(Directory.CreateTempSubdirectory("printer").FullName, "labels.zpl");

    public PrinterProcess(params string[] flags)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        // Port 0 lets the stub choose a free port. The caller's flags follow the fixed arguments.
        foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "ZebraPrinter.dll"), "--port", "0", "--labels", _labels }.Concat(flags))
            start.ArgumentList.Add(arg);
        _process = Process.Start(start)!;
        // ReadLine blocks until the stub prints its first line. If that line has no address, the
        // group is empty and int.Parse throws.
        Port = int.Parse(Regex.Match(_process.StandardOutput.ReadLine()!, @"127\.0\.0\.1:(\d+)").Groups[1].Value);
    }

    public int Port { get; }

    /// <summary>
    /// Empty until the stub has written a label.
    /// </summary>
    public string Labels => File.Exists(_labels) ? File.ReadAllText(_labels) : string.Empty;

    /// <summary>
    /// A loopback port where nothing listens.
    /// </summary>
    public static int ClosedPort()
    {
        // Port 0 makes the system assign a port; stopping the listener frees it again, so nothing
        // listens there afterwards.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        // Waiting for exit after Kill makes sure the stub is gone before the handle is disposed.
        _process.Kill();
        _process.WaitForExit();
        _process.Dispose();
    }
}
