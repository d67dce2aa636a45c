/*
 * Declares image storage. Insert takes a System.Drawing Image and returns a Guid, while reads,
 * updates and lists use DBImage.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IImagesManager
    {
        /// <summary>
        /// A settable bool flag exposed on the manager.
        /// </summary>
        bool CachedMode { get; set; }

        void Delete(Guid id);
        Guid Insert(Image imageData);
        DBImage Read(Guid id);
        void Update(DBImage image);
        Collection<DBImage> RetrieveList();
    }
}
