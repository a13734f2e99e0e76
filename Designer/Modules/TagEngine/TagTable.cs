namespace Designer.Modules.TagEngine
{
    public class Tag
    {
        public string Name { get; set; } = string.Empty;

        /// <summary>The controller address, in bracket form such as DI[0] or AO[3].</summary>
        public string? Address { get; set; }
    }

    public class TagTable
    {
        public string Name { get; set; } = string.Empty;
        public List<Tag> Tags { get; set; } = new();

        public IEnumerable<Tag> GetTags() => Tags;
    }
}
