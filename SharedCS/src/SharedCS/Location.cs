using SharedCS.Settings;

namespace SharedCS
{
    /// <summary>
    /// A folder rule: an included root, or a folder excluded under a root. It travels as JSON from
    /// the dashboard to the service, so its members are public and settable.
    /// </summary>
    public class Location
    {
        public enum RuleType { Include, Exclude, Sub }

        public Location()
        {
        }

        public Location(string path, UniqueProfileID settingsId, UniqueProfileID fileTypesId, RuleType rule)
        {
            Path = path;
            SettingsId = settingsId;
            FileTypesId = fileTypesId;
            Rule = rule;
        }

        public string Path { get; set; }
        public UniqueProfileID SettingsId { get; set; }
        public UniqueProfileID FileTypesId { get; set; }
        public RuleType Rule { get; set; }
    }
}
