namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// Enum for ImageClassType
    /// </summary>
    public enum ImageClassType
    {
        /// <summary>
        /// No image class type
        /// </summary>
        None = 0,
        /// <summary>
        /// Working Hours Categories image
        /// </summary>
        WorkingHoursCategories = 1,
        /// <summary>
        /// Employee Photo image
        /// </summary>
        EmployeePhoto = 2
    }
}
