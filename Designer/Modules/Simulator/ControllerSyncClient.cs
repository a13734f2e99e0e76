/*
 * Keeps one TCP session with a controller, where each message is a single JSON object on its own
 * line. ConnectAsync first ends any earlier session, then connects and starts a background receive
 * loop. It sends a hello and an empty tag subscription, and only then reports Connected. Incoming
 * value_update lines are passed on through ValuesUpdated, and other commands are ignored. Every
 * outgoing message goes through SendAsync, which lets only one writer use the stream at a time.
 * State events fire on whichever thread causes the change, including the receive task.
 */
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace Designer.Modules.Simulator;

public sealed class ControllerSyncClient : IDisposable
{
    /// <summary>
    /// Lets one write onto the stream at a time, so two concurrent messages cannot mix their bytes
    /// on the wire.
    /// </summary>
    private readonly SemaphoreSlim sendGate = new(1, 1);
    /// <summary>
    /// Set once per instance and never reassigned, so every reconnect sends the same session id.
    /// </summary>
    private string sessionId = Guid.NewGuid().ToString("N");
    private TcpClient? client;
    private CancellationTokenSource? cts;
    private Task? receiveTask;

    public event Action<ControllerSyncSessionState, string?>? StateChanged;
    public event Action<IReadOnlyList<TagValue>>? ValuesUpdated;
    public ControllerSyncSessionState State { get; private set; } = ControllerSyncSessionState.Disconnected;

    public async Task<bool> ConnectAsync(string host, int port, bool bidirectional, CancellationToken token = default)
    {
        // Disconnect raises Disconnected here, so listeners see Disconnected and then Connecting
        // even on a first connect.
        Disconnect();
        SetState(ControllerSyncSessionState.Connecting);
        try
        {
            client = new TcpClient();
            await client.ConnectAsync(host, port, token).ConfigureAwait(false);
            cts = CancellationTokenSource.CreateLinkedTokenSource(token);
            receiveTask = Task.Run(() => ReceiveLoopAsync(cts.Token), cts.Token);

            await SendAsync(new HelloCommand
            {
                Command = "hello",
                SessionId = sessionId,
                Direction = bidirectional ? "bidirectional" : "controller_to_designer",
                Capabilities = ["subscribe", "write", "heartbeat"]
            }, token).ConfigureAwait(false);

            await SendAsync(new SubscribeTagsCommand
            {
                Command = "subscribe_tags",
                SessionId = sessionId,
                Tags = []
            }, token).ConfigureAwait(false);

            SetState(ControllerSyncSessionState.Connected);
            return true;
        }
        catch (Exception ex)
        {
            // Error is raised before Disconnect runs, so listeners get Error followed by
            // Disconnected.
            SetState(ControllerSyncSessionState.Error, ex.Message);
            Disconnect();
            return false;
        }
    }

    public void Disconnect()
    {
        try { cts?.Cancel(); } catch { }
        try { client?.Close(); } catch { }
        // The wait is capped at one second so Disconnect never blocks for long.
        try { receiveTask?.Wait(TimeSpan.FromSeconds(1)); } catch { }
        client = null;
        cts?.Dispose();
        cts = null;
        receiveTask = null;
        SetState(ControllerSyncSessionState.Disconnected);
    }

    public async Task<bool> SendWriteRequestAsync(string tag, int value, string actor = "designer-sync", CancellationToken token = default)
    {
        // Returns false instead of throwing, both when not Connected and when the send fails.
        if (State != ControllerSyncSessionState.Connected)
            return false;
        try
        {
            await SendAsync(new WriteRequestCommand
            {
                Command = "write_request",
                SessionId = sessionId,
                Tag = tag,
                Value = value,
                Actor = actor
            }, token).ConfigureAwait(false);
            return true;
        }
        catch
        {
            return false;
        }
    }

    private async Task ReceiveLoopAsync(CancellationToken token)
    {
        try
        {
            if (client is null) return;
            using var reader = new StreamReader(client.GetStream(), Encoding.UTF8, false, 4096, leaveOpen: true);
            // The loop also ends when ReadLineAsync returns null, meaning the peer closed the
            // stream.
            while (!token.IsCancellationRequested && client.Connected)
            {
                var line = await reader.ReadLineAsync(token).ConfigureAwait(false);
                if (line is null) break;
                if (string.IsNullOrWhiteSpace(line)) continue;
                // A line that is not valid JSON throws here, which ends the loop and reports
                // Error.
                using var doc = JsonDocument.Parse(line);
                var command = doc.RootElement.TryGetProperty("command", out var commandValue)
                    ? commandValue.GetString() ?? string.Empty
                    : string.Empty;
                if (command == "value_update")
                {
                    var update = JsonSerializer.Deserialize<ValueUpdateCommand>(line, SyncProtocol.JsonOptions);
                    if (update?.Values is not null)
                        ValuesUpdated?.Invoke(update.Values);
                }
            }
        }
        catch (Exception ex)
        {
            // Disconnect cancels the token before it closes the socket, so what the read throws
            // then is the deliberate end of the session and no failure.
            if (!token.IsCancellationRequested)
                SetState(ControllerSyncSessionState.Error, ex.Message);
        }
        finally
        {
            // Skips raising Disconnected when the state already is Disconnected.
            if (State != ControllerSyncSessionState.Disconnected)
                SetState(ControllerSyncSessionState.Disconnected);
        }
    }

    private async Task SendAsync<T>(T message, CancellationToken token)
    {
        // With no connected client the message is dropped without any error.
        if (client is null || !client.Connected) return;
        // The trailing newline frames each message, matching the one-object-per-line format that
        // ReadLineAsync reads on the receiving side.
        var json = JsonSerializer.Serialize(message, SyncProtocol.JsonOptions) + "\n";
        var bytes = Encoding.UTF8.GetBytes(json);
        await sendGate.WaitAsync(token).ConfigureAwait(false);
        try { await client.GetStream().WriteAsync(bytes, token).ConfigureAwait(false); }
        finally { sendGate.Release(); }
    }

    private void SetState(ControllerSyncSessionState state, string? message = null)
    {
        State = state;
        // Handlers run on the caller's thread before SetState returns.
        StateChanged?.Invoke(state, message);
    }

    public void Dispose()
    {
        Disconnect();
    }
}
