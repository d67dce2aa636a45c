/*
 * The sub target of a pay item: which range of an overtime penalty the time falls in (time and a
 * half, double time, double time and a half), or the actual time itself.
 */
namespace RENDALOR.Common
{
    public enum PayItemSubTargetId
    {
        Actual = 0,
        Time15 = 1,
        Time2 = 2,
        Time25 = 3
    }
}
