/*
 * Which week to print: none, this week or next week, numbered 0–2.
 */
namespace Workforce.LorlaTor.Core
{
    public enum PrintSchedule
    {
        None = 0,
        ThisWeek = 1,
        NextWeek = 2,
    }
}
