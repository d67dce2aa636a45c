using System;
using System.Drawing;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	/// <summary>
	/// Summary description for ImageSelectPresenter.
	/// </summary>
	public class ImageSelectPresenter : IDisposable
	{
		/// <summary>
		/// The view
		/// </summary>
		private IImageSelectView m_view;

		/// <summary>
		/// The manager
		/// </summary>
		private IImagesManager m_manager;

		/// <summary>
		/// The selected image
		/// </summary>
		private Image m_selectedImage;

		/// <summary>
		/// Initialise object
		/// </summary>
		/// <param name="view"></param>
		/// <param name="manager"></param>
		public ImageSelectPresenter(IImageSelectView view, IImagesManager manager)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			if (manager == null)
				throw new ArgumentNullException("manager");

			m_view = view;
			m_manager = manager;
			m_selectedImage = null;
		}

		/// <summary>
		/// Select an image
		/// </summary>
		/// <param name="image"></param>
		public void SelectImage(Image image)
		{
			m_selectedImage = image;
		}

		/// <summary>
		/// Remove image selection
		/// </summary>
		public void DeselectImage()
		{
			m_selectedImage = null;
		}

		/// <summary>
		/// Insert the supplied image into the database and update the
		/// image list
		/// </summary>
		/// <param name="image"></param>
		public void UploadImage(Image image)
		{
			m_view.BeginUpdate();

			try
			{
				Guid id = m_manager.Insert(image);
				DBImage newImage = new DBImage(id, image);
				m_view.AddImage(newImage);
			}
			finally
			{
				m_view.EndUpdate();
				m_view.RefreshList();
			}
		}

		/// <summary>
		/// Display the view
		/// </summary>
		/// <returns></returns>
		public DBImage Display(System.Guid selectedId)
		{
			m_view.AttachPresenter(this);

			try
			{
				SetupImageList();

				if (selectedId != Guid.Empty)
					m_view.SelectImage(selectedId);

				DBImage image = null;

				if (m_view.Display())
				{
					if (m_selectedImage != null)
						image = new DBImage((Guid)m_selectedImage.Tag, m_selectedImage);
                    else
                        image = new DBImage( Guid.Empty, null );
				}

				return image;
			}
			finally
			{
				m_view.DetachPresenter();
			}
		}

		/// <summary>
		/// Set up the image list using the images in CE Edge
		/// </summary>
		private void SetupImageList()
		{
			m_view.BeginUpdate();
			
			try
			{
				m_view.Clear();

				System.Collections.ObjectModel.Collection<DBImage> images =  m_manager.RetrieveList();

				foreach(DBImage image in images)
					m_view.AddImage(image);
			}
			finally
			{
				m_view.EndUpdate();
				m_view.RefreshList();
			}
		}

		/// <summary>
		/// Dispose the view
		/// </summary>
		public void Dispose()
		{
			m_view.Dispose();
		}
	}
}
