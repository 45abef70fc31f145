/*
 * Sends scene commands (bring online, update, take offline) to a Chameleon server over TCP, each
 * on a newly started thread so the public methods return at once. Each worker creates its own
 * client, which it also publishes through the locked client property, makes one call, and then
 * disposes the connection. Exceptions are logged at debug level and not passed back to the caller.
 * The class also passes itself as the callback receiver for the server's notifications.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Chameleon.API;
using BLSoft;

namespace MiddleMan
{
    public class CG : MarshalByRefObject, IChameleonCallback
    {
        /// <summary>
        /// Static, so every instance shares this one lock around the client field.
        /// </summary>
        private static readonly object locker = new object();
        private ChameleonClient _client;
        private ChameleonClient client { get { lock (locker) { return _client; } } set { lock (locker) { _client = value; } } }

        public void SetOnline(string ip, int port, string project, string scene, Dictionary<string, TagData> content)
        {
            // Each call starts its own thread, so a SetOnline followed by an Update may reach the
            // server in either order.
            new Thread(() => { _SetOnline(ip, port, project, scene, content); }).Start();
        }

        public void Update(string ip, int port, string project, string scene, Dictionary<string, TagData> content)
        {
            new Thread(() => { _Update(ip, port, project, scene, content); }).Start();
        }

        public void SetOffline(string ip, int port, string project, string scene)
        {
            new Thread(() => { _SetOffline(ip, port, project, scene); }).Start();
        }

        private void _SetOnline(string ip, int port, string project, string scene, Dictionary<string, TagData> content)
        {
            try
            {
                // The same new client is stored in the shared property and bound to the using
                // variable, which disposes it when the block ends.
                using (var connection = client = ChameleonClient.CreateTcpClient(this, ip, port))
                {
                    // The project is loaded on this connection before the scene is set online.
                    connection.LoadProject(project);
                    connection.SetOnline(string.Empty, project, scene, content, true);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the caller is never told of the failure.
                ErrorLog.Log(ErrorLogType.Debug, "SetOnline() thread: " + ex.Message);
            }
        }

        private void _Update(string ip, int port, string project, string scene, Dictionary<string, TagData> content)
        {
            try
            {
                using (var connection = client = ChameleonClient.CreateTcpClient(this, ip, port))
                {
                    // Unlike _SetOnline, no project is loaded first.
                    connection.Update(project, scene, content);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Log(ErrorLogType.Debug, "Update() thread: " + ex.Message);
            }
        }

        private void _SetOffline(string ip, int port, string project, string scene)
        {
            try
            {
                using (var connection = client = ChameleonClient.CreateTcpClient(this, ip, port))
                {
                    connection.SetOffline(project, scene);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Log(ErrorLogType.Debug, "SetOffline() thread: " + ex.Message);
            }
        }

        // callback implementation, do not use
        public void OnlineStatus(string project, string scene, string name, bool online) { } // called when online scene changes

        /// <summary>
        /// Server notifications arriving through these callbacks are ignored.
        /// </summary>
        public void Thumbnail(string project, string scene, string base64) { }
        public void AsRunReport(string id) { }
    }
}
