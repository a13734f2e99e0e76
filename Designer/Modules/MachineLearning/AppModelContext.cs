/*
 * Forwards model log calls to a host-supplied callback and exposes one cancellation token that the
 * host trips through Cancel.
 */
namespace Designer.Modules.MachineLearning;

public class AppModelContext(Action<string, string, ML.SDK.Models.LogLevel> log) : ML.SDK.Models.IModelContext
{
    /// <summary>
    /// A null callback becomes a no-op lambda, so Log discards messages instead of failing.
    /// </summary>
    private readonly Action<string, string, ML.SDK.Models.LogLevel> _log = log ?? ((_, __, ___) => { });

    public void Log(string source, string message, ML.SDK.Models.LogLevel level) => _log(source, message, level);

    private readonly CancellationTokenSource _cts = new();
    public CancellationToken CancellationToken => _cts.Token;
    public void Cancel() => _cts.Cancel();
}
