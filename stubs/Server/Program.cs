// Stand-in for the game's server: the console start, `--port 8988 --res res --data <folder>`; runs until killed.
using System;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        int port = 8988;
        string res = "res", data = "server-data";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--res") res = args[i + 1];
            else if (args[i] == "--data") data = args[i + 1];
        }
        GameServer s = new GameServer();
        s.Start(port, res, data);
        Console.WriteLine("server on " + s.Url + ", res " + res + ", data " + data);
        Thread.Sleep(Timeout.Infinite);
    }
}
