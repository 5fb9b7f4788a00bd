/*
 * Lists cobra commands numbered from 0 in order, with NONE as -1.
 */
using Cobra.Lang;
namespace CobraBuildTask.CommonAspects
{
    public enum IndependentCommandsForCompiler
    {
           COMPILE,RUN,TEST,DOCUMENT,HIGHLIGHT,HELP,ABOUT,VERSION, NONE=-1
    }
}
