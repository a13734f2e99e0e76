/*
 * Stand-in for a controller's sync endpoint, which can't be had here: a console program that
 * listens on 127.0.0.1 on the port given on its command line (0 picks a free one) and speaks the
 * sync protocol, one JSON object a line. It keeps a value for each tag it has been told of. On
 * subscribe_tags it answers with a value_update of the subscribed tags, or of all it knows when the
 * list is empty; on write_request it stores the value and sends a value_update with it to every
 * connected session. It prints the port it listens on, then each command it receives.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace ControllerStandIn
{
    internal static class Program
    {
        private static readonly Dictionary<string, int> Values = new();
        private static readonly List<StreamWriter> Sessions = new();

        private static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 0);
            listener.Start();
            Console.WriteLine($"Listening on 127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using var stream = client.GetStream();
            using var reader = new StreamReader(stream, Encoding.UTF8);
            var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            lock (Sessions)
                Sessions.Add(writer);
            try
            {
                string? line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    Console.WriteLine(line);
                    using var message = JsonDocument.Parse(line);
                    Handle(message.RootElement, writer);
                }
            }
            catch (IOException)
            {
                // The session ended.
            }
            finally
            {
                lock (Sessions)
                    Sessions.Remove(writer);
                client.Close();
            }
        }

        private static void Handle(JsonElement message, StreamWriter writer)
        {
            switch (message.GetProperty("command").GetString())
            {
                case "subscribe_tags":
                    var tags = message.GetProperty("tags").EnumerateArray().Select(t => t.GetString()!).ToList();
                    lock (Values)
                    {
                        foreach (string tag in tags.Where(t => !Values.ContainsKey(t)))
                            Values[tag] = 0;
                        Send(new[] { writer }, ValueUpdate(tags.Count > 0 ? tags : Values.Keys));
                    }
                    break;
                case "write_request":
                    string written = message.GetProperty("tag").GetString()!;
                    lock (Values)
                    {
                        Values[written] = message.GetProperty("value").GetInt32();
                        lock (Sessions)
                            Send(Sessions.ToList(), ValueUpdate(new[] { written }));
                    }
                    break;
            }
        }

        private static string ValueUpdate(IEnumerable<string> tags) =>
            JsonSerializer.Serialize(new { command = "value_update", values = tags.Select(t => new { tag = t, value = Values[t] }).ToList() });

        private static void Send(IEnumerable<StreamWriter> sessions, string line)
        {
            foreach (var session in sessions)
            {
                try { session.WriteLine(line); }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }
    }
}
