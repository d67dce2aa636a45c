namespace RENDALOR.Configuration
{
	/// <summary>
	/// This encodes and decodes outgoing and incoming values respectively.
	/// </summary>
	/// <example>
	/// To create a new encoder, simply implement the IPropertyCodec and add the following to the configuration file
	/// <propertyCodec class="security.my.SecurityCodec, security.dll" />
	/// </example>
	public interface IPropertyCodec
	{
		/// <summary>
		/// This method encodes a value being set to configuration.
		/// </summary>
		/// <param name="value">The unencoded value</param>
		/// <returns>The value in an encoded format to be stored</returns>
		object Encode(object value);

		/// <summary>
		/// This method decodes a value when retrieving from the configuration.
		/// </summary>
		/// <param name="value">The encoded value</param>
		/// <returns>The decoded value</returns>
		object Decode(object value);
	}
}
