namespace Designer.Modules.Historian.ClassIO
{
    /// <summary>
    /// A project's historian settings. A new instance holds the same defaults that
    /// HistorianSettingsDialog's controls start with.
    /// </summary>
    public class Historian
    {
        public List<string> Tags { get; set; } = new();
        public int LoggingIntervalSeconds { get; set; } = 60;
        public string? DatabaseType { get; set; } = "SQLite";
        public int MaxStorageSizeMB { get; set; } = 1000;
        public string? RetentionPolicy { get; set; } = "Days";
        public int RetentionDays { get; set; } = 30;
        public bool Enabled { get; set; }
        public string? Mode { get; set; } = "local";
        public string? PostgresHost { get; set; }
        public int PostgresPort { get; set; } = 5432;
        public string? PostgresDatabase { get; set; }
        public string? PostgresUsername { get; set; }
        public string? PostgresPassword { get; set; }
        public RemoteServiceSettings RemoteService { get; set; } = new();
        public ExportSettings Export { get; set; } = new();
    }

    public class RemoteServiceSettings
    {
        public string BaseUrl { get; set; } = "http://localhost:8090/";
        public string ApiKey { get; set; } = string.Empty;
        public int TimeoutMs { get; set; } = 5000;
        public int BatchSize { get; set; } = 100;
        public int FlushIntervalMs { get; set; } = 1000;
        public OfflineBufferSettings OfflineBuffer { get; set; } = new();
    }

    public class OfflineBufferSettings
    {
        public string Path { get; set; } = "data/historian_offline_queue.jsonl";
        public int MaxMB { get; set; } = 128;
    }

    public class ExportSettings
    {
        public bool Enabled { get; set; }
        public string TargetUrl { get; set; } = string.Empty;
        public ExportAuthSettings Auth { get; set; } = new();
        public int BatchSize { get; set; } = 100;
        public int FlushIntervalMs { get; set; } = 1000;
        public string DeadLetterPath { get; set; } = "data/historian_export_dlq.jsonl";
    }

    public class ExportAuthSettings
    {
        public string Type { get; set; } = "none";
        public string HeaderName { get; set; } = "Authorization";
        public string Token { get; set; } = string.Empty;
    }
}
