using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Designer.Modules.Project;
using Designer.Modules.Simulator;
using Xunit;

namespace Designer.Tests
{
    public class ControllerSyncTests : IDisposable
    {
        private readonly Process _controller;
        /// <summary>
        /// OutputDataReceived runs on another thread, so every read and write of this list takes a
        /// lock on it.
        /// </summary>
        private readonly List<string> _received = new();
        private readonly int _port;

        /// <summary>Starts the controller stand-in on a free loopback port.</summary>
        public ControllerSyncTests()
        {
            _controller = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppContext.BaseDirectory, "ControllerStandIn.exe")}\" 0")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            })!;
            var listening = new TaskCompletionSource<string>();
            _controller.OutputDataReceived += (_, e) =>
            {
                // e.Data is null when the output stream closes, and that event is stored as an
                // empty string.
                if (e.Data?.StartsWith("Listening on ") == true)
                    listening.TrySetResult(e.Data);
                else
                    lock (_received) _received.Add(e.Data ?? "");
            };
            _controller.BeginOutputReadLine();
            Assert.True(listening.Task.Wait(TimeSpan.FromSeconds(20)), "The controller stand-in did not start.");
            _port = int.Parse(listening.Task.Result.Split(':').Last());
        }

        public void Dispose()
        {
            _controller.Kill();
            _controller.Dispose();
        }

        [Fact]
        public void MainWindowShowsTheSessionAndValuesWrittenByAnotherClient() => UiHelpers.OnUiThread(() =>
        {
            string folder = UiHelpers.CreateProjectFolder();
            try
            {
                using var form = new MainForm(new ProjectManager(folder), $"127.0.0.1:{_port}");
                form.Show();
                var status = UiHelpers.Find<StatusStrip>(form).Items[0];
                // The status strip's first item is expected to name the address and read
                // Connected.
                UiHelpers.WaitUntil(() => status.Text == $"Controller 127.0.0.1:{_port}: Connected");
                bool Received(string command, string detail)
                {
                    lock (_received)
                        return _received.Any(l => l.Contains($"\"command\":\"{command}\"") && l.Contains(detail));
                }
                UiHelpers.WaitUntil(() => Received("hello", "\"direction\":\"bidirectional\"") && Received("subscribe_tags", "\"tags\":[]"));

                // The other client runs off the window's thread, which keeps pumping messages meanwhile.
                using var other = new ControllerSyncClient();
                var otherValues = new List<string>();
                other.ValuesUpdated += values => { lock (otherValues) otherValues.AddRange(values.Select(v => $"{v.Tag}={v.Value}")); };
                // The && chain stops at the first step that returns false, so writes.Result is
                // true only when the connect and both writes succeed.
                var writes = Task.Run(async () =>
                    await other.ConnectAsync("127.0.0.1", _port, bidirectional: false) &&
                    await other.SendWriteRequestAsync("Motor", 7) &&
                    await other.SendWriteRequestAsync("Pressure", 42));
                UiHelpers.WaitUntil(() => writes.IsCompleted);
                Assert.True(writes.Result);

                UiHelpers.WaitUntil(() => status.Text.EndsWith("  |  Motor=7, Pressure=42"));
                // The writing client also gets one update per write, in the order the writes were
                // made.
                UiHelpers.WaitUntil(() => { lock (otherValues) return otherValues.SequenceEqual(new[] { "Motor=7", "Pressure=42" }); });
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        });

        [Fact]
        public async Task WriteRequestIsRefusedWhileNotConnected()
        {
            using var client = new ControllerSyncClient();
            var states = new List<ControllerSyncSessionState>();
            client.StateChanged += (state, _) => { lock (states) states.Add(state); };
            // Before any connect, a write request is refused with false.
            Assert.False(await client.SendWriteRequestAsync("Motor", 1));
            Assert.True(await client.ConnectAsync("127.0.0.1", _port, bidirectional: true));
            // A second connect on a client that is already connected still returns true.
            Assert.True(await client.ConnectAsync("127.0.0.1", _port, bidirectional: true));
            client.Disconnect();
            Assert.False(await client.SendWriteRequestAsync("Motor", 1));
            // A deliberate reconnect or disconnect is no failure.
            lock (states)
                Assert.DoesNotContain(ControllerSyncSessionState.Error, states);
        }

        [Fact]
        public async Task ConnectingWhereNothingListensReportsErrorThenDisconnected()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            // Binding to port 0 and stopping again gives a port that has nothing listening on it.
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using var client = new ControllerSyncClient();
            var states = new List<ControllerSyncSessionState>();
            client.StateChanged += (state, _) => { lock (states) states.Add(state); };

            Assert.False(await client.ConnectAsync("127.0.0.1", port, bidirectional: true));

            lock (states)
                Assert.Equal("Disconnected Connecting Error Disconnected", string.Join(" ", states));
        }

        [Fact]
        public async Task ALineThatIsNotJsonEndsTheSessionWithError()
        {
            var peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            try
            {
                using var client = new ControllerSyncClient();
                var states = new List<ControllerSyncSessionState>();
                var ended = new TaskCompletionSource<bool>();
                client.StateChanged += (state, _) =>
                {
                    lock (states) states.Add(state);
                    // The check for Connected stops the first Disconnected report, which comes
                    // before Connecting, from ending the wait.
                    if (state == ControllerSyncSessionState.Disconnected && states.Contains(ControllerSyncSessionState.Connected))
                        ended.TrySetResult(true);
                };
                // The accept is started before the connect so that the listener takes the client's
                // connection.
                var accepted = peer.AcceptTcpClientAsync();
                Assert.True(await client.ConnectAsync("127.0.0.1", ((IPEndPoint)peer.LocalEndpoint).Port, bidirectional: true));
                using var connection = await accepted;
                var writer = new StreamWriter(connection.GetStream()) { AutoFlush = true };
                await writer.WriteAsync("this is not json\n");

                // If the 30-second delay finishes first, Assert.Same fails.
                Assert.Same(ended.Task, await Task.WhenAny(ended.Task, Task.Delay(TimeSpan.FromSeconds(30))));
                lock (states)
                    Assert.Equal("Disconnected Connecting Connected Error Disconnected", string.Join(" ", states));
            }
            finally
            {
                peer.Stop();
            }
        }
    }
}
