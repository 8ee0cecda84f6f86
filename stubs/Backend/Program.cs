// Stand-in for the servers the app talks to: starts BackendServer from the command line.
// Usage: dotnet run --project stubs/Backend -- <data folder> <port>
using System;
using System.Threading;

namespace Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[1], out var port))
            {
                Console.Error.WriteLine("Usage : Backend <dossier de données> <port>");
                return 2;
            }
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            using (var server = new BackendServer(args[0], port))
            {
                server.Start();
                Console.WriteLine("Backend à l'écoute sur http://127.0.0.1:" + port + "/ (Ctrl+C pour arrêter)");
                stop.Wait();
            }
            return 0;
        }
    }
}
