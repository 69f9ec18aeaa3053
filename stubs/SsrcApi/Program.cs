// Starts the results-server stand-in: SsrcApi.exe PORT [DATAFILE]; the data file defaults to the
// ssrc-data.xml beside the program.
using System;
using System.IO;
using System.Threading;

namespace SsrcApi
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SsrcApi.exe PORT [DATAFILE]");
                return 2;
            }
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ssrc-data.xml");
            new Server(int.Parse(args[0]), data).Start();
            Console.WriteLine("Results server stand-in on http://127.0.0.1:" + args[0] + "/ serving " + data);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
