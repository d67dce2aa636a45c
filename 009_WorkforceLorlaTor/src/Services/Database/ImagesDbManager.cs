using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.IO;

using RENDALOR.Database.Core;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

using log4net;

namespace Workforce.LorlaTor.Services.Database
{
    public class ImagesDbManager : BaseDBManager, IImagesManager
    {
        #region private/protected variables           

        /// <summary>
        /// Log4Net logging object.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ImagesDbManager));

        #endregion

        #region Constructors
        
        /// <summary>
        /// Default Constructor of dbManager which will set the class caching mode for images
        /// that will be stored in a Dictionary independently of reading the images from the
        /// IXVIREN database
        /// </summary>
        public ImagesDbManager()
            : base()
        {
            log.Debug("Images DB Manager Default Constructor.");
            this.CachedMode = true;
            this.m_cache = new Dictionary<Guid, Image>();
        }

        /// <summary>
        /// Constructor of dbManager which will set the class caching mode for images
        /// that will be stored in a Dictionary independently of reading the images from the
        /// IXVIREN database
        /// </summary>
        public ImagesDbManager(string connectionString)
            : this(connectionString, true) { }

        /// <summary>
        /// Constructor of dbManager which will set the class caching mode for images
        /// that will be stored in a Dictionary independently of reading the images from the
        /// IXVIREN database
        /// </summary>
        public ImagesDbManager(string connectionString, bool cachedMode)
            : base(connectionString)
        {
            log.DebugFormat("Images DB Manager Constructor with cached mode: {0}", cachedMode ? "True" : "False");
            this.CachedMode = cachedMode;
            this.m_cache = new Dictionary<Guid, Image>();
        }

        #endregion

        #region Properties       

        private bool m_cachedMode;
        /// <summary>
        /// Class wide property which determines if we are optimizing calls to the 
        /// IXVIREN database
        /// </summary>
        public bool CachedMode
        {
            get { return this.m_cachedMode; }
            set { this.m_cachedMode = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates an image.
        /// </summary>
        /// <param name="image">The image to be updated.</param>
        public void Update(DBImage image)
        {
            Guid id = image.Id;
            Image dynImage = image.ImageData;

            log.DebugFormat("Updating image with ID: {0}", id);

            if (this.CachedMode) m_cache[id] = dynImage;

            using (DbConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "UPDATE Images SET ImageData = @ImageData WHERE Id = @Id";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(cmd, "@ImageData", DbType.Binary, dynImage.ToByteArray());

                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format(CultureInfo.InvariantCulture,
                                            "Error during update of image data: {0}",
                                            ex.Message),
                              ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Reads an image from the database.
        /// </summary>
        /// <param name="id">Guid id of the record.</param>
        /// <returns>An Image.</returns>
        public DBImage Read(Guid id)
        {
            if (id == Guid.Empty) return null;

            log.DebugFormat("Read image data for image with ID: {0}", id);

            if (this.CachedMode)
            {
                if (m_cache.ContainsKey(id))
                {
                    return new DBImage(id, m_cache[id]);
                }
            }

            using (DbConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList(Columns) + " FROM Images WHERE Id = @Id";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        // use SequentialAccess for larger blob
                        using (DbDataReader reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess))
                        {
                            if (reader.Read())
                            {
                                return ReadCurrentRecord(reader);
                            }
                        }
                    }

                    return null;
                }
                catch (Exception ex)
                {
                    log.Error(string.Format(CultureInfo.InvariantCulture, "Error during image read: {0}", ex.Message), ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes an image from the database.
        /// </summary>
        /// <param name="id">Guid id of the record.</param>
        public void Delete(Guid id)
        {
            log.DebugFormat("Deleting image data for image with ID: {0}", id);

            if (m_cache.ContainsKey(id)) m_cache.Remove(id);

            using (DbConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "DELETE FROM Images WHERE Id = @Id";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format(CultureInfo.InvariantCulture,
                                            "Error during delete image: {0}",
                                            ex.Message),
                              ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts a new row in Images. 
        /// Input:  Image.
        /// Return: Guid ID of the newly created record.
        /// </summary>
        public Guid Insert(System.Drawing.Image imageData)
        {
            log.Debug("Insert image.");

            using (DbConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    Guid id = System.Guid.NewGuid().ToComb();
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "INSERT INTO Images (Id,ImageData) VALUES (@Id,@ImageData)";

                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(cmd, "@ImageData", DbType.Binary, imageData.ToByteArray());

                        cmd.ExecuteNonQuery();

                        if (this.CachedMode) m_cache.Add(id, imageData);

                        return id;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format(CultureInfo.InvariantCulture, "Error during image insert: {0}", ex.Message), ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Reads all records for Images. 
        /// Input:  None.
        /// Return: All records.
        /// </summary>
        public Collection<DBImage> RetrieveList()
        {
            log.Debug("Retrieving image list.");

            Collection<DBImage> list = new Collection<DBImage>();

            if (this.CachedMode && listRead)
            {
                foreach (KeyValuePair<Guid, Image> pair in m_cache)
                {
                    var image = new DBImage(pair.Key, pair.Value);
                    list.Add(image);
                }
                return list;
            }

            using (DbConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(connection))
                    {
                        cmd.CommandText = "SELECT " + StringUtilities.ColumnSelectList(Columns) + " FROM Images";

                        using (DbDataReader reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess))
                        {
                            while (reader.Read())
                                list.Add(ReadCurrentRecord(reader));
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format(CultureInfo.InvariantCulture, "Error during image read: {0}", ex.Message), ex);
                    throw;
                }
                finally
                {
                    connection.Close();
                }
            }
            listRead = true;
            return list;
        }

        /// <summary>
        /// Reads data and returns it as an instance of the Image Class.
        /// Input:  DataReader that is positioned on the current record.
        /// Return: Image
        /// </summary>
        private DBImage ReadCurrentRecord(DbDataReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            Guid guid = reader.GetGuid(0);
            DBImage image = null;

            // Can't read into strings! Must use Stream, Textreader, or Xml Reader
            // MUST read the stream within this loop due to blob.
            const int BUFFER_SIZE = 100;
            var outByte = new Byte[BUFFER_SIZE];
            long finalBufSize;
            long startIndex = 0;
            var outStream = new MemoryStream();
            var writer = new BinaryWriter(outStream);

            try
            {
                // Reset the starting byte for the new BLOB.
                startIndex = 0;

                // Read bytes into outByte[] and retain the number of bytes returned.
                finalBufSize = reader.GetBytes(1, startIndex, outByte, 0, BUFFER_SIZE);

                // Continue while there are bytes beyond the size of the buffer.
                while (finalBufSize == BUFFER_SIZE)
                {
                    writer.Write(outByte);
                    writer.Flush();

                    // Reposition the start index to the end of the last buffer and fill the buffer.
                    startIndex += BUFFER_SIZE;
                    finalBufSize = reader.GetBytes(1, startIndex, outByte, 0, BUFFER_SIZE);
                }

                // Write the output to the outStream.
                writer.Write(outByte, 0, (int)finalBufSize); // Write the last buffer.
                writer.Flush();
                outStream.Position = 0;

                image = new DBImage();
                image.Id = guid;
                image.ImageData = System.Drawing.Image.FromStream(outStream);
                if (CachedMode && !m_cache.ContainsKey(guid))
                    m_cache.Add(guid, image.ImageData);
            }
            finally
            {
                // The image keeps using its stream, so it stays open once an image was created.
                if (image == null || image.ImageData == null)
                {
                    writer.Close();
                    outStream.Close();
                }
            }

            return image;
        }

        #endregion

        /// <summary>
        /// Table columns.
        /// </summary>
        public static readonly string[] Columns = new string[] { "Id", "ImageData" };
        private Dictionary<Guid, Image> m_cache;
        private bool listRead = false;
    }
}
