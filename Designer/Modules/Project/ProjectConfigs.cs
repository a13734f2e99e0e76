namespace Designer.Modules.Project
{
    /// <summary>The section of a station that a communication editor tab shows.</summary>
    public enum CommunicationSectionKind
    {
        ApiGateway
    }

    /// <summary>REST and WebSocket access settings of one station or one controller.</summary>
    public class ApiGatewayConfig
    {
        public bool RestEnabled { get; set; }
        public string RestListenUrl { get; set; } = string.Empty;
        public string RestApiKey { get; set; } = string.Empty;
        public bool RestEnableCors { get; set; }
        public bool WebSocketEnabled { get; set; }
        public string WebSocketPath { get; set; } = "/ws";
    }

    /// <summary>The project's shared PostgreSQL historian and the tags linked into it.</summary>
    public class ProjectHistorianConfig
    {
        public string? Mode { get; set; } = "local";
        public bool Enabled { get; set; }
        public string? PostgresHost { get; set; }
        public int PostgresPort { get; set; } = 5432;
        public string? PostgresDatabase { get; set; }
        public string? PostgresUsername { get; set; }
        public string? PostgresPassword { get; set; }
        public List<HistorianSourceLink> SourceLinks { get; set; } = new();
    }

    /// <summary>Links a local historian tag to a tag of another project.</summary>
    public class HistorianSourceLink
    {
        public string? LocalTagName { get; set; }
        public string? SourceKey { get; set; }
        public string? SourceProjectType { get; set; }
        public string? SourceProjectName { get; set; }
        public string? SourceTagTable { get; set; }
        public string? SourceTagName { get; set; }
        public bool Enabled { get; set; } = true;
    }
}
