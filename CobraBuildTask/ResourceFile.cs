namespace CobraBuildTask
{
    /// <summary>
    /// A resource file to embed in the assembly that cobra makes.
    /// </summary>
    public class ResourceFile
    {
    }
}
