/*
 * Contract that a settings screen implements so that ConfigurationPresenter can attach itself,
 * fill the screen with property groups, switch editing on or off, show validation errors and
 * reorder the groups.
 */
using System;
using Workforce.Views.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IConfigurationView : IDisposable
    {
        void AttachPresenter(ConfigurationPresenter presenter);

        void RemovePresenter();

        void Display();

        void AddPropertyGroup(PropertyGroup group);

        bool RequiresRefresh { get; set; }

        bool AllowEdit { get; set; }

        PropertyGroup RetrieveSelectedGroup();

        void DisplayValidationError(string errorMessage);

        void Group();

        void AlphaSort();

        void Clear();

        void Dispose();
    }
}
