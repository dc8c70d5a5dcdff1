/*
 * Value type holding four double correction factors that are copied on assignment.
 */
namespace LORVAVEX.Common.Processor
{
    public struct Corrections
    {
        public double DyslexiaEntry;
        public double DyslexiaExit;
        public double DyslexiaBoth;
        public double Female;
    }
}
