/*
 * Adds file storage and optional reloading to the in-memory store of BaseConfiguration, and leaves
 * the file format to subclasses through Load(Stream) and Save(Stream). Load and Save by name open
 * a FileStream on Filename or on a given path and pass it to those abstract methods. Each add, set
 * or clear made through this class may trigger an auto-save. Each key listing first asks the
 * reloading strategy whether to clear the store and reload it from the file. During a reload, a
 * counter blocks nested reloads and auto-save is switched off, so the reload does not write the
 * file back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RENDALOR.Configuration
{
    public abstract class AbstractFileConfiguration : BaseConfiguration, IFileConfiguration
    {
        /// <summary>
        /// Count of reloads in progress. Reload only proceeds while it is zero, and it is changed
        /// only under mNoReloadLock.
        /// </summary>
        private int mNoReload;
        private IReloadingStrategy mStrategy;
        private readonly object mReadLock;
        private readonly object mNoReloadLock;
        private string _filename;
        private string _basePath;
        private bool _isAutoSave;
        private Encoding _encoding;

        public abstract void Load(Stream stream);
        public abstract void Save(Stream stream);

        public AbstractFileConfiguration()
        {
            mReadLock = new object();
            mNoReloadLock = new object();
            // Defaults to ASCII until a caller assigns another encoding.
            Encoding = Encoding.ASCII;
            mNoReload = 0;
            // Installs a strategy that never requests reloading, so mStrategy is non-null before
            // any Reload or Save uses it.
            InitReloadingStrategy();
        }

        public AbstractFileConfiguration(string filename)
            : this()
        {
            Filename = filename;
            Load();
        }

        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        public string BasePath
        {
            get { return _basePath; }
            set { _basePath = value; }
        }

        public bool IsAutoSave
        {
            get { return _isAutoSave; }
            set { _isAutoSave = value; }
        }

        public Encoding Encoding
        {
            get { return _encoding; }
            set { _encoding = value; }
        }

        /// <summary>
        /// Writes the whole configuration back only when auto-save is on and a file name is set.
        /// Any failure is rethrown as ConfigurationRuntimeException, with the original as the inner
        /// exception.
        /// </summary>
        private void PossiblySave()
        {
            if (IsAutoSave && !string.IsNullOrEmpty(Filename))
            {
                try
                {
                    Save();
                }
                catch (Exception ex)
                {
                    throw new ConfigurationRuntimeException("Failed to auto-save", ex);
                }
            }
        }

        private void EnterNoReload()
        {
            lock (this.mNoReloadLock)
            {
                this.mNoReload++;
            }
        }

        private void ExitNoReload()
        {
            lock (this.mNoReloadLock)
            {
                // The guard keeps the counter from going below zero if exits ever outnumber
                // entries.
                if (this.mNoReload > 0)
                {
                    this.mNoReload--;
                }
            }
        }

        /// <summary>
        /// Ensures the target exists, because Save opens it with FileMode.Truncate, which needs an
        /// existing file. Missing parent directories are created first, and a bare name such as
        /// app.cfg skips that step.
        /// </summary>
        private void CreatePath(string filename)
        {
            if (!File.Exists(filename))
            {
                var dirname = Path.GetDirectoryName(filename);
                if (!string.IsNullOrEmpty(dirname))
                {
                    Directory.CreateDirectory(dirname);
                }
                // The new empty file's handle is released at once, so the following FileStream can
                // open it.
                File.Create(filename).Dispose();
            }
        }

        private void InitReloadingStrategy()
        {
            ReloadingStrategy = new InvariantReloadingStrategy();
        }

        public IReloadingStrategy ReloadingStrategy
        {
            get
            {
                return this.mStrategy;
            }
            set
            {
                // Assigning null restores the default never-reloading strategy instead of leaving
                // the field null.
                if (value == null)
                {
                    this.InitReloadingStrategy();
                }
                else
                {
                    this.mStrategy = value;
                    this.mStrategy.SetConfiguration(this);
                    this.mStrategy.Init();
                }
            }
        }


        public override void AddProperty(string key, object value)
        {
            base.AddProperty(key, value);
            PossiblySave();
        }

        public override void SetProperty(string key, object value)
        {
            base.SetProperty(key, value);
            PossiblySave();
        }

        public override void ClearProperty(string key)
        {
            base.ClearProperty(key);
            PossiblySave();
        }

        public override IEnumerable<string> GetKeys()
        {
            // Reloads from the file first when the strategy asks for it, so the keys returned
            // reflect the file's current contents.
            Reload();
            return base.GetKeys();
        }

        public void Load()
        {
            Load(Filename);
        }

        public void Load(string filename)
        {
            // OpenOrCreate lets a missing file be read as empty instead of raising
            // FileNotFoundException.
            using (var s = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Read))
            {
                Load(s);
            }
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(Filename))
            {
                throw new ConfigurationRuntimeException("No file name has been set!");
            }

            Save(Filename);
            // The strategy is re-initialised only after this named save; calling Save(string)
            // directly skips this step.
            this.mStrategy.Init();
        }

        public void Save(string filename)
        {
            CreatePath(filename);

            // Truncate empties the existing file first, so a shorter configuration leaves no stale
            // bytes from the previous contents.
            using (var s = new FileStream(filename, FileMode.Truncate))
            {
                Save(s);
            }
        }

        public void Reload()
        {
            lock (this.mReadLock)
            {
                // Monitor locks are re-entrant, so this counter is what stops a nested Reload on
                // the same thread, such as one triggered while Clear or Load runs.
                if (this.mNoReload == 0)
                {
                    EnterNoReload();
                    try
                    {
                        if (this.mStrategy.ReloadingRequired)
                        {
                            var autoSave = IsAutoSave;
                            // Auto-save is off while loading, so properties set by Load do not
                            // write the file back. The finally restores the earlier setting even
                            // if Load throws.
                            IsAutoSave = false;
                            try
                            {
                                // Clearing first makes the reload replace the old contents rather
                                // than add to them, since adding to an existing key collects the
                                // values into a list.
                                Clear();
                                Load();
                            }
                            finally
                            {
                                IsAutoSave = autoSave;
                            }
                        }
                    }
                    finally
                    {
                        ExitNoReload();
                    }
                }
            }
        }
    }
}
