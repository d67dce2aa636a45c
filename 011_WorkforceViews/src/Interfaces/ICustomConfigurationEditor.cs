namespace Workforce.Views.Interfaces
{
    public interface ICustomConfigurationEditor
    {
        /// <summary>
        /// Displays the configuration editor
        /// </summary>
        /// <returns>TRUE if configuration editor was closed with OK</returns>
        bool Display();             
            
     
        string DisplayValue
        {
            get;
            set;
        }
    }
}
