// Stand-in for SQL Server: starts the TDS listener on 127.0.0.1 and serves until it is killed.
using System;
using System.Threading;

namespace SqlServer
{
    public static class Program
    {
        public static int Main(string[] Args)
        {
            if (Args.Length != 2)
            {
                Console.Error.WriteLine("usage: SqlServer.exe PORT DATABASE_FILE");
                return 2;
            }
            TdsServer Server = new TdsServer(int.Parse(Args[0]), Args[1]);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + Server.Port + ", data in " + Args[1]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
