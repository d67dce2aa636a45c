/*
 * An image kept in the database, with its id.
 */
using System;
using System.Drawing;

namespace Workforce.LorlaTor.Core
{
    public class DBImage
    {
        public DBImage()
        {
        }

        public DBImage(Guid id, Image imageData)
        {
            Id = id;
            ImageData = imageData;
        }

        public Guid Id { get; set; }
        public Image ImageData { get; set; }
    }
}
