/*
 * Supplies an empty profile source: no profiles, an empty default name, an empty extra built-in
 * name for any ID, and no ID ever counts as an extra built-in profile.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SharedCS.Settings;

namespace Video
{
  public class FileTypesProfilesAccessor : IProfilesAccessor
  {
    public ReadOnlyCollection<IBaseProfile> GetProfiles()
    {
      List<IBaseProfile> profiles = new List<IBaseProfile>();

      return profiles.AsReadOnly();
    }

    public string GetDefaultName()
    {
      return "";
    }
    
    public string GetExtraBuiltInProfileName(UniqueProfileID profileId)
    {
      return "";
    }

    public bool IsExtraBuiltInProfile(string strId)
    {
      return false;
    }
  }
}
