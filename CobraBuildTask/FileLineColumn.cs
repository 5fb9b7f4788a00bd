/*
 * Names the three parts of a source location, numbered 0 to 2.
 */
namespace CobraBuildTask
{
   public enum FileLineColumn
    {
        FileName,LineNumber,ColumnNumber
    }
}
