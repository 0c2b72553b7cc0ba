// Stand-in for the app's server: `dotnet run --project stubs/Server [port [catalog blacklist]]`
// serves http://localhost:5080/ (or the given port) until the process is stopped.
using System;
using System.IO;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        string catalogPath = args.Length > 2 ? args[1] : Path.Combine(AppContext.BaseDirectory, "catalog.json");
        string blacklistPath = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "blacklist.txt");
        CatalogServer server = new CatalogServer(port, catalogPath, blacklistPath);
        server.Start();
        Console.WriteLine("Servidor em http://localhost:" + port + "/ (Ctrl+C para encerrar)");
        Thread.Sleep(Timeout.Infinite);
    }
}
