using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Core;
using Workforce.Views.Interfaces;
using RENDALOR.Security;
using RENDALOR.Database.Core;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Presenter for the Working Hours Category Management View
    /// </summary>
    public class WorkingHoursCategoriesPresenter : IDisposable
    {
        private IWorkingHoursCategoriesView	m_view;
        private IWorkingHoursManager		    m_workingHoursManager;
        private IImagesManager              m_imageManager;
        private SecurityManager             m_securityManager;
		    private WorkingHoursCategory	        m_selectedCategory = new WorkingHoursCategory();
		    private ModificationList<WorkingHoursCategory>	m_modificationList = new ModificationList<WorkingHoursCategory>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="view">View to be managed by the presenter</param>
        /// <param name="manager">The manager to retrieve data</param>
        /// <param name="imageManager">The manager to retrieve images</param>
        /// <param name="securityManager">Manager to check user access</param>
        public WorkingHoursCategoriesPresenter( IWorkingHoursCategoriesView view, IWorkingHoursManager manager, IImagesManager imageManager, SecurityManager securityManager )
        {
          if( null == view )
          {
            throw new ArgumentNullException( "view" );
          }
          m_view = view;

            if( null == manager )
            {
                throw new ArgumentNullException( "manager" );
            }
            m_workingHoursManager   = manager;

            if( null == imageManager )
              throw new ArgumentNullException( "imageManager" );
            m_imageManager = imageManager;
            m_imageManager.CachedMode = true;

            if( null == securityManager )
              throw new ArgumentNullException( "securityManager" );
            m_securityManager = securityManager;
        }

        /// <summary>
        /// The currently selected category
        /// </summary>
        public WorkingHoursCategory Selected
        {
            get
            {
                return m_selectedCategory;
            }
        }
        
        #region Implementation



        /// <summary>
        /// Display the categories in the view
        /// </summary>
        private void DisplayCategories()
        {
            Collection<WorkingHoursCategory>    categories = m_workingHoursManager.RetrieveCategories();
            foreach( WorkingHoursCategory category in categories )
            {
                m_view.AddCategory( category );
            }
        }

        /// <summary>
        /// Display the selected category's image
        /// </summary>
        private void DisplayImage()
        {
          m_view.ClearImage();
          if( null != m_selectedCategory )
          {
            // read the image
            var image   = m_imageManager.Read( m_selectedCategory.ImageId );
            // update the view
            if( null != image )
              m_view.UpdateImage( image.ImageData );
          }
        }

        /// <summary>
        /// Change the currently selected category
        /// </summary>
        /// <param name="category">The new selection</param>
        public void ChangeSelection( WorkingHoursCategory category )
        {
            if( null != category )
            {
                m_selectedCategory  = category;
                // display the associated image
                DisplayImage();
                // Only allow the user to delete the category if the user has privileges and the category is not a Normal, Part Day or RDO Category
                  m_view.IsDeleteEnabled = m_securityManager.HasAccessTo( Permission.DeleteAnyWorkingHoursCategory ) &&
                                          m_selectedCategory.Id != WorkingHoursCategory.Normal.Id && m_selectedCategory.Id != WorkingHoursCategory.PartDay.Id &&
                                        m_selectedCategory.Id != WorkingHoursCategory.RDO.Id;
            }
        }

        /// <summary>
        /// Display an error indicating that the category already exists
        /// </summary>
        /// <param name="description">The category description</param>
        private void DisplayCategoryExistsError( string description )
        {
            m_view.ValidationError( string.Format( CultureInfo.InvariantCulture, "A Category with the description {0} already exists", description ), "Already Exists" );
        }

        /// <summary>
        /// Update the description of a category
        /// </summary>
        /// <param name="category">The category to update</param>
        /// <param name="newDescription">The new description</param>
        public void UpdateDescription( WorkingHoursCategory category, string newDescription )
        {
            if( null != category )
            {
                string    capitalisedDescription = StringUtilities.Left( StringUtilities.Capitalise( newDescription ), 50 );
                if( category.Description != capitalisedDescription )    // If it has been changed
                {
                    // if the description has been changed, check whether the category already exists
                    if( m_workingHoursManager.CategoryExists( capitalisedDescription )
                        && m_workingHoursManager.RetrieveCategory( category.Id ).Description != capitalisedDescription )
                    {
                        DisplayCategoryExistsError( capitalisedDescription );
                    }
                    else
                    { // description is unique, or it's the same as the current one
                        category.Description    = capitalisedDescription;
                        m_view.UpdateCategory( category );
                        if( m_modificationList.Update( category ) )   
                        {
                            m_view.RequiresSave = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  Update the colour of a category
        /// </summary>
        /// <param name="category">Category to update</param>
        /// <param name="argb">Indexed colour definition</param>
        public void UpdateColour( WorkingHoursCategory category, int argb )
        {
            if( null != category )
            {
                if( category.Colour != argb ) // if changed
                {
                    category.Colour = argb;
                    m_view.UpdateCategory( category );
                    if( m_modificationList.Update( category ) )
                      m_view.RequiresSave = true;
                }
            }
        }

        /// <summary>
        /// Update the image of a category
        /// </summary>
        /// <param name="category">The category to update</param>
        /// <param name="image">The image</param>
        public void UpdateImage( WorkingHoursCategory category, DBImage image )
        {
            if( null != category )
            { // change the image
              if( category.ImageId != image.Id )
              {
                category.ImageId = image.Id;
                // clear and update the image in the view
                m_view.ClearImage();
                m_view.UpdateImage( image.ImageData );
                
                if( m_modificationList.Update( category ) )
                  m_view.RequiresSave   = true;
              }
            }
        }

        /// <summary>
        /// Remove the image from the category
        /// </summary>
        /// <param name="category">The category to lose the image</param>
        public void RemoveImage( WorkingHoursCategory category )
        {
            if( null != category )
            {
                category.ImageId    = System.Guid.Empty;
                // clear the image in the view
                m_view.ClearImage();
                if( m_modificationList.Update( category ) )
                {
                  m_view.RequiresSave = true;
                }
            }
        }

        /// <summary>
        /// Create a new category
        /// </summary>
        public void NewCategory()
        {
            if( !m_securityManager.HasAccessTo( Permission.CreateNewWorkingHoursCategory ) )
              throw new AccessDeniedException( "User does not have privileges to add category records" );

            WorkingHoursCategory    category = new WorkingHoursCategory();
            m_modificationList.Update( category );
            m_view.AddCategory( category );
            m_view.RequiresSave = true;
        }

        /// <summary>
        /// Remove a Category from the system
        /// </summary>
        /// <param name="category">Category to remove</param>
        /// <returns>Boolean indicating whether the category was successfully removed</returns>
        public bool RemoveCategory( WorkingHoursCategory category )
        {
            if( !m_securityManager.HasAccessTo( Permission.DeleteAnyWorkingHoursCategory ) )
              throw new AccessDeniedException( "User does not have privileges to remove category records" );

            if( null != category )
            {
                if (m_workingHoursManager.WorkingHourCount(category.Id) != 0 || WorkingHoursCategory.IsSystemCategory(category.Id))
                {
                    m_view.ValidationError("Cannot remove this category as it has associated working hours", "Cannot Remove");
                }
                else
                {
                    m_modificationList.Remove( category );
                    m_view.RequiresSave = true;
                    return true;
                }
            }
            return false;
        }
        
        #endregion
        #region Model methods

        /// <summary>
        /// Display the view
        /// </summary>
        public void Display()
        {
            m_view.AttachPresenter( this );
            try
            {
                m_view.BeginUpdate();
                try
                {
                    m_view.IsDeleteEnabled = m_securityManager.HasAccessTo( Permission.DeleteAnyWorkingHoursCategory );
                    m_view.IsAddEnabled = m_securityManager.HasAccessTo( Permission.CreateNewWorkingHoursCategory );
                    m_view.IsEditEnabled = m_securityManager.HasAccessTo( Permission.UpdateAnyWorkingHoursCategory );
                    Cancel();
                    m_view.Clear();
                    DisplayCategories();
                    m_view.RequiresSave     = false;
                }
                finally
                {
                    m_view.EndUpdate();
                }
                m_view.Display();
            }
            finally
            {
                m_view.DetachPresenter();
            }
        }
        
        /// <summary>
        /// Cancel any updates
        /// </summary>
        public void Cancel()
        {
            m_view.RequiresSave = false;
            m_modificationList.Clear();
        }
        
        /// <summary>
        /// Save the updates
        /// </summary>
        public void Save()
        {
            foreach( var category in m_modificationList.UpdatedRecords )
            {
                if( category.Id == Guid.Empty && m_workingHoursManager.CategoryExists( category.Description ) )
                {
                    DisplayCategoryExistsError( category.Description );
                    return;
                }
            }
            using( var  scope = TransactionScopeBuilder.CreateDefault() )
            {
                foreach( var category in m_modificationList.UpdatedRecords )
                {
                    if( category.Id == Guid.Empty )
                    {
                        if( m_workingHoursManager.CategoryExists( category.Description ) )
                        {
                            DisplayCategoryExistsError( category.Description );
                        }
                        else
                        {
                            m_workingHoursManager.CreateCategory( category );                
                        }
                    }
                    else
                    {
                        m_workingHoursManager.UpdateCategory( category.Id, category );    
                    }
                }
                foreach ( var category in m_modificationList.RemovedRecords )
                {
                    m_workingHoursManager.DeleteCategory( category.Id );
                }
                m_modificationList.Clear();
                scope.Complete();
            }
            m_view.RequiresSave = false;
        }

        /// <summary>
        /// Define dispose method
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion
    }
}
