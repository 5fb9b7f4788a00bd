/*
 * Numbers .NET Framework versions from 0 upward; VersionLatest equals Version40 at 4, and NONE is
 * -1.
 */
namespace CobraBuildTask
{
    public enum TargetDotNetFrameworkVersionExtended_Enum
    {
     
       
        Version11=0,
        Version20=1,
        Version30=2,
        Version35 = 3,
        VersionLatest = 4 ,
       
        Version40 = 4,
        NONE=-1
    }
   
}
