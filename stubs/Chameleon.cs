// Stands in for the Chameleon client API. The renderer itself is not rebuilt: `nc -lk 127.0.0.1 PORT`
// from Debian's netcat-openbsd stands in for it and prints every line that it is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Chameleon.API
{
    public interface IChameleonCallback
    {
        void OnlineStatus(string project, string scene, string name, bool online);
        void Thumbnail(string project, string scene, string base64);
        void AsRunReport(string id);
    }

    public class TagData
    {
        public string Value { get; set; }
    }

    public class ChameleonClient : IDisposable
    {
        private TcpClient tcp;

        public static ChameleonClient CreateTcpClient(IChameleonCallback callback, string ip, int port)
        {
            return new ChameleonClient { tcp = new TcpClient(ip, port) };
        }

        public void LoadProject(string project)
        {
            Send("LoadProject", project);
        }

        public void SetOnline(string name, string project, string scene, Dictionary<string, TagData> content, bool value)
        {
            Send("SetOnline", name, project, scene, Join(content), value);
        }

        public void Update(string project, string scene, Dictionary<string, TagData> content)
        {
            Send("Update", project, scene, Join(content));
        }

        public void SetOffline(string project, string scene)
        {
            Send("SetOffline", project, scene);
        }

        public void Dispose()
        {
            tcp.Dispose();
        }

        private static string Join(Dictionary<string, TagData> content)
        {
            return string.Join(";", content.Select(tag => tag.Key + "=" + tag.Value.Value));
        }

        private void Send(params object[] parts)
        {
            var line = Encoding.UTF8.GetBytes(string.Join("\t", parts) + "\n");
            tcp.GetStream().Write(line, 0, line.Length);
        }
    }
}
