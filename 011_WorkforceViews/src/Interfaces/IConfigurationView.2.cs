using System;
using Workforce.Views.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the interface for the view the displays the controls for configuration settings
    /// </summary>
    public interface IConfigurationView : IDisposable
    {
        /// <summary>
        /// Adds a configuration property group to the view
        /// </summary>
        /// <param name="group">property group</param>
        void AddPropertyGroup(PropertyGroup group);
        /// <summary>
        /// Gets/Sets whether the view is to allow editing
        /// </summary>
        bool AllowEdit
        {
            get;
            set;
        }
        /// <summary>
        /// Alphebetically sort properties
        /// </summary>
        void AlphaSort();
        /// <summary>
        /// Attach the presenter
        /// </summary>
        /// <param name="presenter">presenter</param>
        void AttachPresenter(ConfigurationPresenter presenter);
        /// <summary>
        /// Clear all configuration properties from the view
        /// </summary>
        void Clear();
        /// <summary>
        /// Display an error message to the user
        /// </summary>
        /// <param name="errorMsg">error message</param>
        void DisplayValidationError(string errorMsg);
        /// <summary>
        /// Group configuration properties in accordance to setting category
        /// </summary>
        void Group();
        void Display();
    }
}
