// Starts the stand-in collection server: BICollectionServer.exe URL PUBLIC_KEY_FILE
using System;
using System.IO;
using System.Threading;

namespace BICollectionServer
{
    class Program
    {
        static void Main(string[] args)
        {
            CollectionServer server = new CollectionServer(args[0]);
            File.WriteAllText(args[1], server.PublicKey);
            server.Start();
            Console.WriteLine("Stand-in collection server on " + args[0] + ", public key in " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
