// Stand-in for the ProjectMate SQL Server (SQL Server cannot run here): listens on 127.0.0.1 at the
// port given and answers stored procedure calls from the data files (see TdsServer.cs).
// Usage: SqlServer <port> [data folder]
using System;
using System.IO;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
            new TdsServer(port, data).Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
