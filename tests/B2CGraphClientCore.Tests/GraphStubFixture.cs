using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace B2CGraphClientCore.Tests
{
    // Starts the stand-in of stubs/GraphStub once for the tests and reads App.config as the program does
    public class GraphStubFixture : IDisposable
    {
        readonly Process _stub;

        public GraphStubFixture()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "B2CGraphClientCore.slnx")))
                root = Path.GetDirectoryName(root);

            Globals.Init();

            _stub = Process.Start("dotnet", new[] { "run", "--project", Path.Combine(root, "stubs", "GraphStub") });
            // The loop polls at most 1200 times at 100 ms, about two minutes, on the host and port
            // that Init just read into aadGraphEndpoint.
            for (var i = 0; i < 1200 && !Listening(new Uri(Globals.aadGraphEndpoint)); i++)
                Thread.Sleep(100);
        }

        static bool Listening(Uri endpoint)
        {
            try
            {
                using var client = new TcpClient(endpoint.Host, endpoint.Port);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // Passing true kills the whole process tree, because dotnet run hosts the stub in a
            // child process.
            _stub.Kill(true);
        }
    }
}
