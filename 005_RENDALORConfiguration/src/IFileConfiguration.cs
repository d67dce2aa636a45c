using System.IO;
using System.Text;

namespace RENDALOR.Configuration
{
	/// <summary>
	/// Defines a contract for configuration based that can 
	/// read configuration information from a file.
	/// </summary>
	public interface IFileConfiguration
	{
		/// <summary>
		/// Filename property of the configuration.
		/// </summary>
		string Filename { get; set; }

		/// <summary>
		/// Base path of the configuration.
		/// </summary>
		string BasePath { get; set; }

		/// <summary>
		/// Gets or sets whether or not the configuration should autosave
		/// its changes.
		/// </summary>
		bool IsAutoSave { get; set; }

		/// <summary>
		/// Gets or sets the encoding of a configuration.
		/// </summary>
		Encoding Encoding { get; set; }

		/// <summary>
		/// Gets or sets the re load strategy of the configuration
		/// </summary>
		IReloadingStrategy ReloadingStrategy { get; set; }

		/// <summary>
		/// Loads the configuration from the file specified in Filename.
		/// </summary>
		void Load();

		/// <summary>
		/// Loads the configuration from the specified filename.
		/// </summary>
		/// <param name="filename">The filename to load from.</param>
		void Load(string filename);

		/// <summary>
		/// Loads the configuration from the specified stream.
		/// </summary>
		/// <param name="stream">The stream to load from.</param>
		void Load(Stream stream);

		/// <summary>
		/// Saves the configuration to the file specified in Filename.
		/// </summary>
		void Save();

		/// <summary>
		/// Saves the configuration to the specified filename.
		/// </summary>
		/// <param name="filename">The filename to save to.</param>
		void Save(string filename);

		/// <summary>
		/// Saves the configuration to the specified stream.
		/// </summary>
		/// <param name="stream">The stream to save to.</param>
		void Save(Stream stream);

		/// <summary>
		/// Reloads the configuration.
		/// </summary>
		void Reload();
	}

}
