/*
 * Checks the exact tab-separated lines a loopback listener receives after each call on a new CG,
 * and what reaches standard error when the port refuses connections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Chameleon.API;
using Xunit;

namespace MiddleMan
{
    public class CGTests
    {
        private readonly Dictionary<string, TagData> content = new Dictionary<string, TagData>
        {
            ["name"] = new TagData { Value = "Alice" },
            ["title"] = new TagData { Value = "Host" }
        };

        // Plays the renderer for one connection and returns all that it was sent.
        private static string Receive(Action<int> send)
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // send finishes before the accept, so its connection waits in the listener's backlog;
            // ReadToEnd returns only once the sender closes the connection.
            send(((IPEndPoint)listener.LocalEndpoint).Port);
            var accept = listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(5000));
            listener.Stop();
            return new StreamReader(accept.Result.GetStream()).ReadToEnd();
        }

        [Fact]
        public void SetOnlineLoadsProjectFirst()
        {
            var sent = Receive(port => new CG().SetOnline("127.0.0.1", port, "News", "Lower3rd", content));
            // LoadProject must come before SetOnline; the tags are joined as key=value pairs with
            // ';' and the flag is written as True.
            Assert.Equal("LoadProject\tNews\nSetOnline\t\tNews\tLower3rd\tname=Alice;title=Host\tTrue\n", sent);
        }

        [Fact]
        public void UpdateSendsContent()
        {
            var sent = Receive(port => new CG().Update("127.0.0.1", port, "News", "Lower3rd", content));
            Assert.Equal("Update\tNews\tLower3rd\tname=Alice;title=Host\n", sent);
        }

        [Fact]
        public void SetOfflineSendsScene()
        {
            var sent = Receive(port => new CG().SetOffline("127.0.0.1", port, "News", "Lower3rd"));
            Assert.Equal("SetOffline\tNews\tLower3rd\n", sent);
        }

        [Fact]
        public void RefusedConnectionGoesToDebugLog()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Stopping the listener frees its port, so the following connection attempt is
            // refused.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var error = new StringWriter();
            Console.SetError(error);
            new CG().SetOffline("127.0.0.1", port, "News", "Lower3rd");
            // Waits up to 5000 ms for a whole log line, as it may be written from another thread.
            SpinWait.SpinUntil(() => error.ToString().EndsWith("\n"), 5000);
            Assert.StartsWith("Debug: SetOffline() thread: ", error.ToString());
        }
    }
}
