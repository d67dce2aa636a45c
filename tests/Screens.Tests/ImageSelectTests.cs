using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The image picker: a picture uploaded is kept in the database and listed, and the one picked
    /// (or none) is what the picker gives back.
    /// </summary>
    [Collection("Program")]
    public class ImageSelectTests
    {
        private readonly ProgramFixture m_program;

        public ImageSelectTests(ProgramFixture program)
        {
            m_program = program;
        }

        /// <summary>
        /// A picker whose Display does what the form's user does, and that keeps the images the
        /// presenter adds and the one it selects.
        /// </summary>
        private ImageSelectPresenter Picker(List<DBImage> listed, List<Guid> selected, Func<ImageSelectPresenter, bool> display)
        {
            ImageSelectPresenter attached = null;
            var view = new Fake<IImageSelectView>()
                .On("AttachPresenter", a => { attached = (ImageSelectPresenter)a[0]; return null; })
                .On("DetachPresenter", a => null).On("Dispose", a => null)
                .On("BeginUpdate", a => null).On("EndUpdate", a => null).On("RefreshList", a => null)
                .On("Clear", a => { listed.Clear(); return null; })
                .On("AddImage", a => { listed.Add((DBImage)a[0]); return null; })
                .On("SelectImage", a => { selected.Add((Guid)a[0]); return null; })
                .On("Display", a => display(attached));
            m_program.Container.RegisterInstance<IImageSelectView>(view.Object);
            return m_program.Container.Resolve<ImageSelectPresenter>();
        }

        private static Image Picture(Color colour)
        {
            var picture = new Bitmap(8, 8);
            using (Graphics g = Graphics.FromImage(picture))
            {
                g.Clear(colour);
            }

            return picture;
        }

        [Fact]
        public void UploadedImageIsListedAndPicked()
        {
            var listed = new List<DBImage>();
            var selected = new List<Guid>();
            Guid id;
            using (var presenter = Picker(listed, selected, p => true))
            {
                presenter.UploadImage(Picture(Color.Red));
                id = listed.Single().Id;
                Assert.NotEqual(Guid.Empty, id);
            }

            using (var presenter = Picker(listed, selected, p =>
            {
                DBImage image = listed.Single(o => o.Id == id);
                image.ImageData.Tag = image.Id;
                p.SelectImage(image.ImageData);
                return true;
            }))
            {
                DBImage picked = presenter.Display(id);
                Assert.Equal(id, picked.Id);
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)picked.ImageData).GetPixel(4, 4).ToArgb());
            }

            Assert.Equal(new[] { id }, selected);
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)m_program.Container.Resolve<IImagesManager>().Read(id).ImageData).GetPixel(4, 4).ToArgb());
        }

        [Fact]
        public void NoImagePickedGivesAnEmptyImageAndCancelGivesNone()
        {
            var listed = new List<DBImage>();
            var selected = new List<Guid>();
            using (var presenter = Picker(listed, selected, p => true))
            {
                DBImage none = presenter.Display(Guid.Empty);
                Assert.Equal(Guid.Empty, none.Id);
                Assert.Null(none.ImageData);
            }

            using (var presenter = Picker(listed, selected, p => false))
            {
                Assert.Null(presenter.Display(Guid.Empty));
            }

            Assert.Empty(selected);
        }
    }
}
