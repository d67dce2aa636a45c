namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// Checks whether the value lies between minimum and maximum, both included.
        /// </summary>
        public static bool IsBetween(this double value, double minimum, double maximum)
        {
            return value >= minimum && value <= maximum;
        }
    }
}
