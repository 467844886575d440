namespace SharedCS.Settings
{
    /// <summary>
    /// The named settings or file-types profiles a location can be given.
    /// </summary>
    public interface IProfilesAccessor
    {
        string GetDefaultName();
        string GetExtraBuiltInProfileName(UniqueProfileID profileId);
    }

    /// <summary>
    /// A stored profile.
    /// </summary>
    public interface IBaseProfile
    {
    }

    /// <summary>
    /// A profile as a chooser lists it: its display name and its id.
    /// </summary>
    public class ProfileNameIdPair
    {
        public ProfileNameIdPair(string name, UniqueProfileID id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }
        public UniqueProfileID Id { get; }
    }

    /// <summary>
    /// A view that lets the user pick the settings profile of a location.
    /// </summary>
    public interface ISettingsProfileChooser
    {
    }
}
