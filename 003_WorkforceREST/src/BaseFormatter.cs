using AutoMapper;

namespace Workforce.REST
{
    /// <summary>
    /// Base formatter type
    /// </summary>
    public abstract class BaseFormatter<T> : IValueFormatter
    {
        /// <summary>
        /// Format to a string
        /// </summary>
        protected abstract string FormatValueCore(T value);

        /// <summary>
        /// Format as strong object type
        /// </summary>
        public string FormatValue(ResolutionContext context)
        {
            // A null source formats as null rather than an empty string, so the destination member
            // is left null.
            if (context.SourceValue == null)
                return null;

            // A source of another type is not handed to FormatValueCore; it falls back to its own
            // ToString.
            if (!(context.SourceValue is T))
                return context.SourceValue == null ? string.Empty : context.SourceValue.ToString();

            return FormatValueCore((T)context.SourceValue);
        }
    }
}
