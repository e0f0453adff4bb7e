// Stand-in for the game's server, run on its own: `dotnet run --project stubs/GameServer`.
using System;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        static void Main()
        {
            string url = Server.start();
            Console.WriteLine("game server stand-in listening at " + url + " (Ctrl+C stops it)");
            ManualResetEvent stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            stopped.WaitOne();
            Server.stop();
        }
    }
}
