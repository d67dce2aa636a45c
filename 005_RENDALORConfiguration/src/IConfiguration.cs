using System;
using System.Collections.Generic;
using System.Collections;

namespace RENDALOR.Configuration
{
	/// <summary>
	/// Defines the functionality of a configuration store.
	/// </summary>
	public interface IConfiguration
	{
		/// <summary>
		/// Returns a configuration with all keys containing the specified prefix
		/// </summary>
		/// <param name="prefix">The prefix to look for</param>
		/// <returns>The configuration containing only the keys that contain the prefix</returns>
		IConfiguration Subset(string prefix);

		/// <summary>
		/// Determines if the configuration is empty.
		/// </summary>
		/// <returns>true if the configuration is empty, false otherwise.</returns>
		bool IsEmpty();

		/// <summary>
		/// Determines if the configuration contains a certain key.
		/// </summary>
		/// <param name="key">The key to check for.</param>
		/// <returns>true if the configuration contains the key, false otherwise.</returns>
		bool ContainsKey(string key);

		/// <summary>
		/// Adds a property to the configuration.
		/// </summary>
		/// <param name="key">The key to add the property to.</param>
		/// <param name="value">The value to add to the key.</param>
		void AddProperty(string key, object value);

		/// <summary>
		/// Allows secure storage of string values to a key
		/// </summary>
		/// <param name="key">The key to add the property to.</param>
		/// <param name="value">The value to add to the key.</param>
		void AddPropertySecure(string key, object value);

		/// <summary>
		/// Sets the value of a particular key.
		/// </summary>
		/// <param name="key">The key whose value is to be set.</param>
		/// <param name="value">The value that is to be set.</param>
		void SetProperty(string key, object value);

		/// <summary>
		/// Allows a value to be set to a key, using secure storage (via the codec)
		/// </summary>
		/// <param name="key">The key whose value is to be set.</param>
		/// <param name="value">The value that is to be set.</param>
		void SetPropertySecure(string key, object value);

		/// <summary>
		/// Clear the property from the configuration.
		/// </summary>
		/// <param name="key">The key to clear.</param>
		void ClearProperty(string key);

		/// <summary>
	    /// Clears the list of existing configurations.
	    /// </summary>
	    void Clear();

		/// <summary>
		/// Gets the property that is assigned to the key.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value that is assigned to the key.</returns>
		object GetProperty(string key);

		/// <summary>
		/// Gets the property that is assigned to the key for secure decode.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The securely decoded value that is assigned to the key.</returns>
		object GetPropertySecure(string key);

		/// <summary>
		/// Gets all keys that contain a prefix.
		/// </summary>
		/// <param name="prefix">The prefix that the keys should contain.</param>
		/// <returns>An IEnumerable of all keys.</returns>
		IEnumerable<string> GetKeys(string prefix);

		/// <summary>
		/// Returns all the keys in the configuration.
		/// </summary>
		/// <returns>An IEnumerable of all keys.</returns>
		IEnumerable<string> GetKeys();

		/// <summary>
		/// Gets the value of the key as a boolean.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value of the key, as a bool.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		bool GetBoolean(string key);

		/// <summary>
		/// Gets the value of the key as a boolean, with a default value.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <param name="defaultValue">A value to return incase key doesn't exist.</param>
		/// <returns>The value of the key, as a bool.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		bool GetBoolean(string key, bool defaultValue);

		/// <summary>
		/// Gets the value of the key as a byte.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value of the key, as a byte.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		byte GetByte(string key);
		
		/// <summary>
		/// Gets the value of the key as a byte, with a default value, if the key does not exist.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <param name="defaultValue">The value to return if the key does not exist.</param>
		/// <returns>The value of the key, as a byte.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		byte GetByte(string key, byte defaultValue);

		/// <summary>
		/// Gets the value of the key as a double.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value of the key, as a double.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		double GetDouble(string key);

		/// <summary>
		/// Gets the value of the key as a double, with a default value, if the key does not exist.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <param name="defaultValue">The value to return if the key does not exist.</param>
		/// <returns>The value of the key, as a double.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		double GetDouble(string key, double defaultValue);

		/// <summary>
		/// Gets the value of the key as a float.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value of the key, as a float.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		float GetFloat(string key);

		/// <summary>
		/// Gets the value of the key as a float, with a default value, if the key does not exist.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <param name="defaultValue">The value to return if the key does not exist.</param>
		/// <returns>The value of the key, as a float.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		float GetFloat(string key, float defaultValue);

		/// <summary>
		/// Gets the value of the key as an int.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value of the key, as an int.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		int GetInt(string key);

		/// <summary>
		/// Gets the value of the key as an int, with a default value, if the key does not exist.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <param name="defaultValue">The value to return if the key does not exist.</param>
		/// <returns>The value of the key, as an int.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		int GetInt(string key, int defaultValue);

		/// <summary>
		/// Gets the value of the key as a long.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value of the key, as a long.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		long GetLong(string key);

		/// <summary>
		/// Gets the value of the key as a long, with a default value, if the key does not exist.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <param name="defaultValue">The value to return if the key does not exist.</param>
		/// <returns>The value of the key, as a long.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		long GetLong(string key, long defaultValue);

		/// <summary>
		/// Gets the value of the key as a short.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value of the key, as a short.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		short GetShort(string key);

		/// <summary>
		/// Gets the value of the key as a short, with a default value, if the key does not exist.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <param name="defaultValue">The value to return if the key does not exist.</param>
		/// <returns>The value of the key, as a short.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		short GetShort(string key, short defaultValue);

		/// <summary>
		/// Gets the value of the key as a decimal.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value of the key, as a decimal.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		decimal GetDecimal(string key);

		/// <summary>
		/// Gets the value of the key as a decimal, with a default value, if the key does not exist.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <param name="defaultValue">The value to return if the key does not exist.</param>
		/// <returns>The value of the key, as a decimal.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		decimal GetDecimal(string key, decimal defaultValue);

		/// <summary>
		/// Gets the value of the key as a string.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value of the key, as a string.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		string GetString(string key);

		/// <summary>
		/// Gets the value of the key as a string, with a default value, if the key does not exist.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <param name="defaultValue">The value to return if the key does not exist.</param>
		/// <returns>The value of the key, as a string.</returns>
		string GetString(string key, string defaultValue);

		/// <summary>
		/// Gets the securely decoded value of the key as a string.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value of the key, as a string.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		string GetStringSecure(string key);

		/// <summary>
		/// Gets the securely decoded value of the key as a string, with a default value, if the key does not exist.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <param name="defaultValue">The value to return if the key does not exist.</param>
		/// <returns>The value of the key, as a string.</returns>
		/// <exception cref="FormatException">If the value cannot be converted.</exception>
		string GetStringSecure(string key, string defaultValue);

		/// <summary>
		/// When you have a list of values (i.e. key = val,val,val,val) this method will return a list of string[].
		/// </summary>
		/// <param name="key">The key to fetch.</param>
		/// <returns>An array of String[]</returns>
		string[] GetStringArray(string key);

		/// <summary>
		/// Gets the value of the key as an IList.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <returns>The value of the key, as an IList.</returns>
		IList GetList(string key);

		/// <summary>
		/// Gets the value of the key as an IList, with a default value, if the key does not exist.
		/// </summary>
		/// <param name="key">The key to get the value from.</param>
		/// <param name="defaultValue">The value to return if the key does not exist.</param>
		/// <returns>The value of the key, as an IList.</returns>
		IList GetList(string key, IList defaultValue);

		/// <summary>
		/// Gets the value of the key as a generic enum.
		/// </summary>
		/// <returns>The value of the key, as a generic enum.</returns>
		T GetValue<T>(string key) where T : struct;

		/// <summary>
		/// Gets the value of the key as a generic enum, allowing the passing of a default value.
		/// </summary>
		/// <returns>The value of the key, as a generic enum.</returns>
		T GetValue<T>(string key, T defaultValue) where T : struct;
	}
}
