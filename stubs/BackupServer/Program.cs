// Stand-in for the save-data backup server: the command that starts it (see README).
// Usage: dotnet run --project stubs/BackupServer -- [--port N] [--data DIR]
//   --port N    port on 127.0.0.1 (default 8750)
//   --data DIR  keep the backups in DIR/backups.json (default: in memory only)
using System;
using System.Threading;

namespace BackupServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8750;
            string dataDir = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    port = int.Parse(args[++i]);
                }
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDir = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: BackupServer [--port N] [--data DIR]");
                    return 2;
                }
            }

            var server = new Server(dataDir);
            server.Start(port);
            Console.WriteLine("Backup server stand-in on http://127.0.0.1:" + server.port + "/ (Ctrl+C stops it)");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
