// Small replacement of the video management server, written for this project's tests and example.
// Command line entry: starts the server and blocks forever.
using System;
using System.Threading;

namespace VmsServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 0;
            string user = null, password = null, id = null, cameras = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": int.TryParse(args[i + 1], out port); break;
                    case "--user": user = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                    case "--id": id = args[i + 1]; break;
                    case "--cameras": cameras = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("unknown flag " + args[i]);
                        return Usage();
                }
            }
            if (port <= 0 || user == null || password == null || id == null || cameras == null)
            {
                return Usage();
            }

            var server = new VmsHttpServer(port, user, password, id, Camera.Load(cameras));
            server.Start();
            Console.WriteLine("VMS listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static int Usage()
        {
            Console.Error.WriteLine("usage: VmsServer.exe --port N --user U --password P --id ID --cameras FILE");
            return 2;
        }
    }
}
