/*
 * Describes the settings window that a KibanaSyncEditorPresenter drives. The presenter attaches
 * itself, then pushes and reads connection, credential, HTTPS, timeout, retry, operation-count and
 * upload-interval values through these properties.
 */
using System;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IKibanaSyncEditorView : IDisposable
    {
        bool Display();

        void AttachPresenter(KibanaSyncEditorPresenter presenter);
        void RemovePresenter();

        bool KibanaSyncEnabled { get; set; }
        string Uri { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        int RequestTimeout { get; set; }
        int MaxRetries { get; set; }
        int MaxOperations { get; set; }
        bool UseHttps { get; set; }
        int UploadInterval { get; set; }
    }
}
