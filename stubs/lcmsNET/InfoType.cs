// Stand-in for lcmsNET.InfoType (the lcms cmsInfoType): which text of a profile to read.
namespace lcmsNET;

public enum InfoType
{
    /// <summary>The profile description ('desc' tag).</summary>
    Description = 0
}
