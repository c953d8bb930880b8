// Stand-in for the Procore service: starts the server on 127.0.0.1 with the seed file given.
using System;
using System.Threading;

namespace ProcoreServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ProcoreServer <port> <seed.json>");
                return 2;
            }
            new Server(args[1]).Start(int.Parse(args[0]));
            Console.WriteLine("Procore stand-in listening on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
