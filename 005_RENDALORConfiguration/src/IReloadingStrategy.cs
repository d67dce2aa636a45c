namespace RENDALOR.Configuration
{
	/// <summary>
	/// This interface is used to define a strategy used when reloading the file.
	/// </summary>
	public interface IReloadingStrategy
	{
		/// <summary>
		/// Set the configuration that will be using this strategy.
		/// </summary>
		/// <param name="configuration">The configuration to be reloaded.</param>
		void SetConfiguration(IFileConfiguration configuration);

		/// <summary>
		/// When initialised (or re-initialised).
		/// </summary>
		void Init();

		/// <summary>
		/// Gets a value indicating whether reloading is required or not.
		/// </summary>
		bool ReloadingRequired { get;}
	}
}
