// Starts the stand-ins for the game's two servers on loopback (the web API and the AppWarp server)
// and keeps them running until Ctrl+C or the process is killed.
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main()
        {
            string apiPort = Environment.GetEnvironmentVariable("GAME_API_PORT");
            string warp = Environment.GetEnvironmentVariable("APPWARP_SERVER");
            if (string.IsNullOrEmpty(warp))
            {
                warp = "127.0.0.1:5081";
            }
            WebApiServer api = WebApiServer.Start(string.IsNullOrEmpty(apiPort) ? 5080 : int.Parse(apiPort));
            AppWarpServer appWarp = AppWarpServer.Start(int.Parse(warp.Substring(warp.LastIndexOf(':') + 1)));
            Console.WriteLine("Web API: http://127.0.0.1:" + api.Port + "/");
            Console.WriteLine("AppWarp server: 127.0.0.1:" + appWarp.Port);
            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                quit.Set();
            };
            quit.WaitOne();
            api.Stop();
            appWarp.Stop();
        }
    }
}
