namespace torneTec.Common.Configuration
{
    /// <summary>
    /// One ProductExtension element of the installation-set descriptor. ReadConfigurationFile sets
    /// every property, with an empty string for a missing attribute.
    /// </summary>
    public class ProductExtension : IProductExtension
    {
        public string Kind { get; set; }

        public string Version { get; set; }

        public string IssueId { get; set; }

        public string User { get; set; }

        public string Date { get; set; }

        public string MajorVersion { get; set; }

        public string MinorVersion { get; set; }

        public string MaintenanceVersion { get; set; }

        public string BuildVersion { get; set; }

        public string PatchLevel { get; set; }

        public string HotfixLevel { get; set; }

        public string SubBuildVersion { get; set; }

        public string ServicePackLevel { get; set; }

        public string FileName { get; set; }
    }
}
