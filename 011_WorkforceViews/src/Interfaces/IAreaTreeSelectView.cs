using System;
using System.Collections.Generic;
using Select.Presentation;
using Workforce.LorlaTor.Core;
using Workforce.Views.Core.Printing;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// The view for displaying whole sites/areas and the ability to perform tasks on them/selecting them.
    /// </summary>
    public interface IAreaTreeSelectView : IDisposable
    {
        bool IsSiteChangeEnabled { get; set; }
        bool IsEditEnabled { get; set; }

        /// <summary>
        /// Add a hierachy relating to a site to the view. 
        /// </summary>
        /// <param name="site">The site to be added to the view.</param>
        /// <param name="currentSelection">The IEnumerable collection that represents what is 
        /// currently selected in the view.</param>
        void AddHierachy(Area site, IEnumerable<Area> currentSelection);

        /// <summary>
        /// Add a site to the view that does not have any children.
        /// </summary>
        /// <param name="site"></param>
        /// <param name="isSelected"></param>
        void AddSite(Area site, bool isSelected);

        /// <summary>
        /// Attach a presenter view.
        /// </summary>
        /// <param name="presenter">The AreaTreeSelectPresenter to be attached.</param>
        void AttachPresenter(AreaTreeSelectPresenter presenter);
        void BeginUpdate();
        void EndUpdate();

        /// <summary>
        /// Gets or sets if the TreeView control is enabled for selection.
        /// </summary>
        bool IsSelectionEnabled { get; set; }

        /// <summary>
        /// Gets or sets if the TreeView control allows single select.
        /// </summary>
        bool IsSingleSelect { get; set; }

        /// <summary>
        /// Prints the page
        /// </summary>
        /// <param name="element"></param>
        void Print(PrintElement element);

        /// <summary>
        /// Removes an attached presenter.
        /// </summary>
        void RemovePresenter();

        /// <summary>
        /// Displays the view.
        /// </summary>
        /// <returns>True if the click is 'OK' button is pressed.</returns>
        bool Display();

        /// <summary>
        /// Gets or sets the title of the view.
        /// </summary>
        string Title { get; set; }
    }
}
