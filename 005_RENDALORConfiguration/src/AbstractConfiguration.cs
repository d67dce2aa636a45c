/*
 * Provides the shared logic of a key-value configuration store whose subclasses supply the storage
 * through GetProperty, GetKeys, AddPropertyDirect and ClearPropertyDirect. Writes go through
 * AddProperty, which may split a value on ListDelimiter and add each piece under the same key. The
 * secure variants pass values through the IPropertyCodec on the way in or out. Reads go through
 * ResolveContainerStore, which reduces a stored list to its first element, and then through typed
 * converters. These either return a default or throw NoSuchElementException or
 * ConversionException. The codec, the delimiter and the two flags are per-instance state that
 * every add and get reads.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace RENDALOR.Configuration
{
	/// <summary>
	/// AbstractConfiguration.
	/// 
	/// </summary>
	public abstract class AbstractConfiguration : IConfiguration
	{
      
		#region Dfine
		/// <summary>
		/// The start token used when interpolating variables
		/// </summary>
		protected static string START_TOKEN = "${";

		/// <summary>
		/// The end token used when interpolating variables
		/// </summary>
        protected static string END_TOKEN = "}";

		/// <summary>
		/// The char which should not be delimitered.
		/// </summary>
		private static char DISABLED_DELIMITER = (char)0;

		/// <summary>
		/// The delimiter used by default.
		/// </summary>
		private static char defaultListDelimiter = ',';

		/// <summary>
		/// Those strings are interpreted as <c>true</c>.
		/// </summary>
		private static String[] trueBoolStrings = { "1", "True" };
		/// <summary>
		/// Those strings are interpreted as <c>false</c>.
		/// </summary>
		private static String[] falseBoolStrings = { "0", "False" };
		#endregion
        #region Field
        /// <summary>
        /// The <see cref="IPropertyCodec"/> used by the configuration.
        /// </summary>
        private IPropertyCodec mCodec;
        /// <summary>
        /// When true, AddProperty and AddPropertySecure pass DISABLED_DELIMITER to
        /// PropertyConvertor.ToIterator instead of ListDelimiter. Copy always uses
        /// DISABLED_DELIMITER, whatever this flag holds.
        /// </summary>
        private bool isDelimiterParsingDisabled = false;

        /// <summary>
        /// Only GetString(key) reads this flag: when true a missing key throws
        /// NoSuchElementException, and when false it returns null. GetValue, GetBoolean(key) and
        /// the typed getters without defaults throw on a missing key either way.
        /// </summary>
        private bool isThrowErrorOnMissing = false;


		/// <summary>
		/// The List delimiter.
		/// </summary>
		private char listDelimiter = defaultListDelimiter;
        #endregion
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractConfiguration" /> class.
        /// </summary>
        /// <param name="securityCode">The security code.</param>
        public AbstractConfiguration(IPropertyCodec securityCode)
        {
           // Every secure add and get uses this codec. Clone copies the reference with
           // MemberwiseClone, so a clone shares the same codec object.
           this.mCodec = securityCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractConfiguration" /> class.
        /// </summary>
        public AbstractConfiguration()
            : this(new BaseSecurityCodec())
        {

        }
        #endregion


        /// <summary>
		/// Gets or set the list delimiter
		/// </summary>
		public virtual char ListDelimiter
		{
            get { return listDelimiter; }
            // Changing the delimiter affects only values added afterwards; entries already stored
            // are not split again.
            set { listDelimiter = value; }
        }


		/// <summary>
		/// Add the property value directly to the container property list .
		/// </summary>
		/// <param name="key">The specified key.</param>
		/// <param name="value">The target value</param>
		protected void AddPropertySecureDirect(string key, object value)
		{
            // Encodes the whole value and stores it as one entry, skipping the delimiter splitting
            // that AddPropertySecure applies.
            AddPropertyDirect(key, GetSecurityCodec().Encode(value));
		}

		/// <summary>
        /// Adds the direct property to configration container.
		/// </summary>
		/// <param name="key">The specified key.</param>
		/// <param name="value">The target value</param>
		protected abstract void AddPropertyDirect(string key, object value);

		/// <summary>
		/// Clears the property mapping from the configuration container.
		/// </summary>
		/// <param name="key">The target key.</param>
		protected abstract void ClearPropertyDirect(string key);


		/// <summary>
		/// Clones the configuration with all the configuration and <see cref="IPropertyCodec" />.
		/// </summary>
		/// <returns>Reutrn a copy of self.</returns>
		protected virtual object Clone()
		{
			// use the Object.MemberwiseClone() method
            return MemberwiseClone();
		}

		/// <summary>
		/// Retrieve all the <see cref="List"/> values stored in the sepecified mapping. Any not list objects will not be returned
		/// </summary>
		/// <param name="key">The target key</param>
		/// <returns></returns>
		public virtual IList GetList(string key)
		{
			return GetList(key, new ArrayList());
		}

        /// <summary>
        /// Retrieve all the <see cref="List"/> values stored in the sepecified mapping. Any not list objects will not be returned
        /// </summary>
        /// <param name="key">The specified key.</param>
        /// <param name="defaultValue">The default value when target key still mapp to none.</param>
        /// <returns>Return a converted list. </returns>
        public virtual IList GetList(string key, IList defaultValue)
        {
            // GetProperty returns the raw stored object, so here a list is kept whole instead of
            // being reduced to its first element as the scalar getters do.
            object value = GetProperty(key);

            IList list;

            if (value == null)
            {
                // The caller's default list itself is returned, not a copy; the one-argument
                // overload avoids sharing by passing a new empty ArrayList on each call.
                list = defaultValue;

            }
            else if (value is string)
            {
                // A single string becomes a one-item list and is not split on ListDelimiter here,
                // so a string stored as "a,b" reads back as one item "a,b".
                list = new ArrayList(1);
                list.Add((string)value);
            }
            else if (value is IList)
            {
                // Items are copied into a new ArrayList, so adding or removing items in the result
                // leaves the stored list unchanged; the item objects themselves are shared.
                list = new ArrayList();
                IList currentList = (IList)value;
                foreach (object item in currentList)
                {
                    list.Add(item);
                }
            }
            else
            {
                // Any other stored type, such as a number, is rejected rather than wrapped in a
                // list.
                throw new ConversionException('[' + key + "] dosen't map to a List object");
            }

            return list;
        }
		/// <summary>
		/// Copy all property to a sepecified configuration container.
		/// Properties are directly added to a specified <see cref="IConfiguration"/>,
		/// without attempting to resolve or encrypt any variables.
		/// </summary>
		/// <param name="configuration">
		/// Target configuration container.
		/// </param>
		public void Copy(IConfiguration configuration)
		{
			if (configuration != null)
			{
				// Keys come from the source store, and each one is cleared here first, so the
				// source value replaces any existing entries under that key rather than joining
				// them.
				foreach (string key in configuration.GetKeys())
				{
					// The raw value is copied as stored, without decoding, so encoded values stay
					// in encoded form in this store.
					object value = configuration.GetProperty(key);

					// clean up the key in the configuration
					ClearProperty(key);

					// copy the properties
					AddPropertyValues(key, value, DISABLED_DELIMITER);
				}
			}
		}
        /// <summary>
        /// Determines whether this instance is empty.
        /// </summary>
        /// <returns></returns>
        public abstract bool IsEmpty();
	

	
		/// <summary>
		/// Determines whether the <see cref="IConfiguration" /> contains the specific property mapping by asides of <see cref="String"/> type key mapping.
		/// </summary>
		/// <param name="key">The property key to be looked for.</param>
		/// <returns>
		/// Returns <c>true</c> if the configuration contains the sepcfied mapping target by the giving key; otherwise, returns <c>false</c>
		/// </returns>
		public abstract bool ContainsKey(string key);
	
	
		/// <summary>
		/// Gets a collection of String objects that contain all the keys in this configuration.
		/// </summary>
		/// <returns>
		/// All the keys in this configuration as a collection of String objects.
		/// </returns>
        public abstract IEnumerable<string> GetKeys();
	
	
		/// <summary>
		/// Gets a collection of String objects that contain all the keys in this
		/// container that start with a prefix.
		/// </summary>
		/// <param name="prefix">
		/// The specific prefix. Only keys with prefix will be returned.
		/// </param>
		/// <returns>
		/// All the keys in this configuration that start with a prefix as a
		/// collection of String objects. .
		/// </returns>
        public IEnumerable<string> GetKeys(string prefix)
		{
            // Matches the prefix itself or keys that continue it with a dot: for prefix "db", the
            // keys "db" and "db.host" match, but "dbx" and "dbx.host" do not.
            return GetKeys().Where(key => key.StartsWith(prefix + ".") || key.Equals(prefix));
		}
	

		/// <summary>
		/// Get the property value object associated with the sepecified key.
		/// </summary>
		/// <param name="key">
		/// The specific key whose mapping object is to be returned.
		/// </param>
		/// <returns>
		/// Returns <c>Object</c> associated with the sepecified key.
		/// </returns>
		/// <exception cref="NoSuchElementException">
		/// Thrown when target value dosen't map to any object.
		/// </exception>
        public abstract object GetProperty(string key);


		/// <summary>
		/// Gets the string.
		/// </summary>
		/// <param name="key">
		/// The specific key whose mapping object is to be returned.
		/// </param>
		/// <returns>
		/// Returns <c>Object</c> associated with the sepecified key.
		/// </returns>
		/// <exception cref="NoSuchElementException">
		/// Thrown when target value dosen't map to any object.
		/// </exception>
		public string GetStringSecure(string key)
		{
            // Reads through GetString, so a stored list yields its first element and a non-string
            // value is turned into text before decoding. The decoded result must be a string, or
            // the cast throws.
            return (string)GetSecurityCodec().Decode(GetString(key));
		}

		/// <summary>
		/// Gets the string secure.
		/// </summary>
		/// <param name="key">The specified key.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <returns></returns>
		public string GetStringSecure(string key, string defaultValue)
		{
			// retrieve the mapping
			object value = ResolveContainerStore(key);

			// we do not process the value in the container just return the default value
			// if there is none .
			if (value == null)
				return defaultValue;

			// if it is a string deal with it directly otherwise convert it 
			// to a string
			if (value is string)
			{
                return (string)GetSecurityCodec().Decode(value);
			}
			else
			{
                // Non-string stored values are decoded first and then converted with
                // Convert.ToString. This is the reverse of GetStringSecure(key), which converts to
                // text before decoding.
                return Convert.ToString(GetSecurityCodec().Decode(value));
			}
		}

		/// <summary>
		/// Gets the string.
		/// </summary>
		/// <param name="key">The XPATH.</param>
		/// <returns></returns>
		/// <exception cref="NoSuchElementException">Thrown when target value dosen't map to any object.</exception>
		public string GetString(string key)
		{
			// Passing null as the default makes a null result mean that the key is missing or
			// resolved to null, as an empty stored list does.
			string str = GetString(key, null);

			if (str != null)
			{
				return str;
			}
			else
			{
				if (this.IsThrowErrorOnMissing)
				{
                     throw new NoSuchElementException('[' + key + "] dosen't map to an existing object");
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Gets the string.
		/// </summary>
		/// <param name="key">The specifed key.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <returns>Return the string value of target key.</returns>
		public string GetString(string key, string defaultValue)
		{
			// Retrieve the matching mapping
			object value = ResolveContainerStore(key);

			// we do not process the value in the container just return the default value
			// if there is none .
			if (value == null)
				return defaultValue;

			// if it is a string deal with it directly otherwise convert it 
			// to a string
			if (value is string)
			{
				return (string)value;
			}
			else
			{
				// Non-string values such as numbers or dates are formatted with Convert.ToString,
				// which uses the current culture.
				return Convert.ToString(value);
			}
		}

		/// <summary>
		/// Gets the string.
		/// </summary>
		/// <param name="key">The specifed key.</param>
		/// <returns>String array object</returns>
		/// <exception cref="NoSuchElementException">Thrown when target value dosen't map to any supported object.</exception>
		public virtual string[] GetStringArray(string key)
		{
			// get the mapping from the configuration container 
			// keep it as an object  
			object value = GetProperty(key);
			// Unlike GetString, a list comes back in full. A stored list ["a","b"] gives a
			// two-item array, a single string gives one item, and a missing key gives an empty
			// array instead of an exception.
			string[] strArray;

			if (value is string)
			{
				strArray = new string[1];
				strArray[0] = (string)value;
			}
			else if (value is IList)
			{
				// retrieve the list of strings
				IList list = (IList)value;
				strArray = new string[list.Count];

				// put the values into the array
				for (int i = 0; i <= strArray.GetUpperBound(0); i++)
				{
					// Each list item is cast to string, so a list holding a non-string item raises
					// InvalidCastException rather than ConversionException.
					strArray[i] = (string)list[i];
				}
			}
			else if (value == null)
			{
				strArray = new string[0];
			}
			else
			{
                // Other stored types, such as a single number, are rejected.
                throw new ConversionException('[' + key + "] dosen't map to a String/List object");
			}

			return strArray;
		}

		/// <summary>
		/// Adds a (key, value) mapping to configuration container.
		/// </summary>
		/// <param name="key">The sepecified mapping key.</param>
		/// <param name="value">The sepecified value object.</param>
		public virtual void AddProperty(string key, object value)
		{
            // AddPropertyValues may add several entries under the same key, and AddProperty
            // appends to whatever is already stored there. SetProperty clears the key first so
            // that the new value replaces the old one.
            AddPropertyValues(key, value, this.IsDelimiterParsingDisabled ? AbstractConfiguration.DISABLED_DELIMITER : this.ListDelimiter);
		}

		/// <summary>
		/// Adds a (key, value) mapping to configuration container securely.
		/// </summary>
		/// <param name="key">The specific key.</param>
		/// <param name="value">The specific value.</param>
		public virtual void AddPropertySecure(string key, object value)
		{
            // Encoding happens before splitting, so the delimiter is applied to the encoded form
            // of the value, not to the original text.
            AddPropertyValues(key, GetSecurityCodec().Encode(value), this.IsDelimiterParsingDisabled ? DISABLED_DELIMITER : this.ListDelimiter);
		}

		/// <summary>
		/// Gets the security object associated with the specified key from the configuration.
		/// </summary>
		/// <param name="key">The specified key.</param>
		/// <returns>Return the object associated with specified key in secure .</returns>
		/// <exception cref="NoSuchElementException">Thrown when target value dosen't map to any object.</exception>
		public object GetPropertySecure(string key)
		{
			// decode the stored value
            return (GetSecurityCodec()).Decode(GetProperty(key));
		}

		/// <summary>
		/// Sets a new single property associated with a specified key.
		/// </summary>
		/// <param name="key">
		/// The specific key.
		/// </param>
		/// <param name="value">
		/// The specific new value.
		/// </param>
		public virtual void SetProperty(string key, object value)
		{
            // first clear the specified key mapping.
            ClearProperty(key);
			// Add mapping into container .
            AddProperty(key, value);
		}

		/// <summary>
		/// Sets a new single secure property associated with a specified key.
		/// </summary>
		/// <param name="key">
		/// The specific key.
		/// </param>
		/// <param name="value">
		/// The specific new value.
		/// </param>
		public virtual void SetPropertySecure(string key, object value)
		{
            // first clear the specified key mapping.
            ClearProperty(key);
			// Add mapping encoded into container .
			AddPropertySecure(key, value);
		}

		/// <summary>
		/// Get the value object mapping by given key, and cast to bool type value.
		/// </summary>
		/// <param name="key">The specific value.</param>
		/// <returns>Returns boolean value associated with the sepecified key.</returns>
		/// <exception cref="NoSuchElementException">Thrown when target value dosen't map to any object</exception>
		/// <exception cref="ConversionException">Thrown when the return value dosen't convert to boolean type.</exception>
		public bool GetBoolean(string key)
		{
			// retireve mapping property.
            object value = ResolveContainerStore(key);

            // assume default value is false.
			if (value != null)
			{
				// The value is known to be present, so the false default is never returned; the
				// two-argument overload resolves the value a second time.
				return GetBoolean(key, false);
			}
			// if there is no matching , just throw and simple error message .
			else
			{
				// Thrown regardless of IsThrowErrorOnMissing.
				throw new NoSuchElementException('\'' + key + "' doesn't map to an existing object");
			}
		}

		/// <summary>
		/// Get the value object mapping by given key, and cast to bool type value.
		/// </summary>
		/// <param name="key">The specific value.</param>
		/// <param name="defaultValue">The default bool value when there is no resource associated with target key.</param>
		/// <returns>Returns boolean value associated with the sepecified key.</returns>
		/// <exception cref="ConversionException">Thrown when the return value dosen't convert to boolean type.</exception>
		public bool GetBoolean(string key, bool defaultValue)
		{
			// retireve mapping property.
            object value = ResolveContainerStore(key);
			
            // if default value false , the return defalut value directly .
			if (value == null)
			{
				// A missing key, or a key holding an empty list, returns the default; a value that
				// is present but cannot be converted still throws.
				return defaultValue;
			}

			try
			{
				// 尝试匹配给定字符串
				if (value is string)
				{
					// collect those string interpreted as bool values.
					string str = value as string;

					// Matching ignores case, so "1", "true" and "TRUE" all give true. These lists
					// are checked first because Convert.ToBoolean does not accept "1" or "0" as
					// text.
					foreach (String trueStr in trueBoolStrings)
					{
						if (str.Equals(trueStr, StringComparison.OrdinalIgnoreCase))
						{
							return true;
						}
					}
					foreach (String falseStr in falseBoolStrings)
					{
						if (str.Equals(falseStr, StringComparison.OrdinalIgnoreCase))
						{
							return false;
						}
					}
				}
				// convert to boolean directly .
				return Convert.ToBoolean(value);
			}
			catch (Exception ex)
			{
                // A string outside the lists, such as "yes", makes Convert.ToBoolean throw
                // FormatException, which is wrapped here. Non-string values such as an int convert
                // directly: 0 gives false and any other number gives true.
                throw new ConversionException('\'' + key + "' doesn't map to a boolean object", ex);
			}
		}

		/// <summary>
		/// Get the value binding to a target key, and cast to <see cref="Byte" /> type value .
		/// </summary>
		/// <param name="key">The sepecified key.</param>
		/// <returns>Returns <c>Byte</c> value associated with the sepecified key.</returns>
		/// <exception cref="NoSuchElementException">Thrown when target value dosen't map to any object</exception>
		/// <exception cref="ConversionException">Thrown when the return value dosen't convert to Byte type.</exception>
		public byte GetByte(string key)
		{
			// Routes through GetValue, so text such as "300", which is outside the byte range,
			// raises ConversionException, and a missing key raises NoSuchElementException.
			return this.GetValue<Byte>(key);
		}

		/// <summary>
		/// Gets the Byte.
		/// </summary>
		/// <param name="key">The specific key.</param>
		/// <param name="defaultValue">The default Byte value when there is no resource associated with target key.</param>
		/// <returns>Returns <c>Byte</c> value associated with the sepecified key.</returns>
		/// <exception cref="ConversionException">Thrown when the return value dosen't convert to Byte type.</exception>
		public byte GetByte(string key, byte defaultValue)
		{
			return this.GetValue<Byte>(key, defaultValue);
		}

		/// <summary>
		/// Get the specified type secure value.
		/// </summary>
		/// <typeparam name="T">Specified value type.</typeparam>
		/// <param name="key">The specified key.</param>
		/// <returns>Returns <c>Enum</c> value associated with the sepecified key.</returns>
		/// <exception cref="NoSuchElementException">Thrown when target value dosen't map to any object.</exception>
		/// <exception cref="ConversionException">Thrown when the return value dosen't convert to Enum type.</exception>
		public T GetValueSecure<T>(string key) where T:struct
		{
			// The stored text is converted to T first, and that converted value is then passed to
			// Decode. Decode must return a boxed T, or the cast throws InvalidCastException.
			return (T)GetSecurityCodec().Decode((object)this.GetValue<T>(key));
		}

		/// <summary>
		/// Get the specified type secure value.
		/// </summary>
		/// <typeparam name="T">Specified value type.</typeparam>
		/// <param name="key">The specified key.</param>
		/// <param name="defaultValue">The default value when there is no resource associated with target key.</param>
		/// <returns>Returns <c>Enum</c> value associated with the sepecified key. </returns>
		/// <exception cref="NoSuchElementException">Thrown when target value dosen't map to any object.</exception>
		/// <exception cref="ConversionException">Thrown when the return value dosen't convert to Enum type.</exception>
		public T GetValueSecure<T>(string key, T defaultValue) where T : struct
		{
            // When the key is missing, the default is also passed through Decode rather than being
            // returned unchanged.
            return (T)GetSecurityCodec().Decode((object)this.GetValue<T>(key, defaultValue));
		}

		/// <summary>
		/// Get the specified stucture value.
		/// </summary>
		/// <typeparam name="T">Specified value type.</typeparam>
		/// <param name="key">The specified key.</param>
		/// <returns>Returns specified value associated with the sepecified key.</returns>
		/// <exception cref="NoSuchElementException">Thrown when target value dosen't map to any object</exception>
		/// <exception cref="ConversionException">Thrown when the return value dosen't convert to specified type.</exception>
		public T GetValue<T>(string key) where T : struct
		{
			// get the value associated to the key
			object value = ResolveContainerStore(key);

			// Null covers both a missing key and an empty stored list; either one raises
			// NoSuchElementException.
			if (value != null)
			{

				try
				{
					Type vType = typeof(T);
					if (vType.IsEnum)
					{
						// Enum names are matched ignoring case, so "red" and "Red" both parse.
						// Numeric text is also accepted, even when no member has that value.
						return (T)Enum.Parse(typeof(T), value.ToString(), true);
					}
					//Nullable Type not be aupport
					else if (vType == typeof(DateTime))
					{
						// DateTime goes through Convert.ChangeType with the invariant culture, so
						// a stored DateTime object passes straight through, while text must be in
						// a format the invariant culture accepts.
						return (T)Convert.ChangeType(value, vType, CultureInfo.InvariantCulture);
					}
					else
					{
						// Other types use their TypeDescriptor converter on invariant text. So
						// "3.5" reads as 3.5 for double whatever the current culture, while "3.5"
						// for int fails and ends in ConversionException.
						return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value.ToString());
					}
				}
				catch (Exception ex)
				{
					// Every conversion error, including FormatException and OverflowException, is
					// wrapped with the key and the type name; the original error is kept as the
					// inner exception.
					throw new ConversionException('\''+key+"' doesn't map to a "+typeof(T).Name+" object", ex);
				}
			}
			else
			{
				throw new NoSuchElementException('\'' + key + "' doesn't map to an existing object");
			}
		}

		/// <summary>
		/// Get the specified stucture value.
		/// </summary>
		/// <typeparam name="T">Specified value type.</typeparam>
		/// <param name="key">The specified key.</param>
		/// <param name="defaultValue">The default value when there is no resource associated with target key.</param>
		/// <returns>Returns specified value associated with the sepecified key.</returns>
		/// <exception cref="ConversionException">Thrown when the return value dosen't convert to specified type.</exception>
		public T GetValue<T>(string key, T defaultValue) where T : struct
		{
			// get the value associated to the key
            object value = ResolveContainerStore(key);

			if (value == null)
			{
				// The default is returned only when the key resolves to null; a value that fails
				// to convert throws instead of falling back.
				return defaultValue;
			}

			try
			{
				// Conversion here mirrors GetValue<T>(key) branch for branch, so a change to one
				// overload needs the same change in the other.
				Type vType = typeof(T);
				if (vType.IsEnum)
				{
					return (T)Enum.Parse(typeof(T), value.ToString(), true);
				}
                //Nullable Type not be aupport
				else if (vType == typeof(DateTime))
				{
					return (T)Convert.ChangeType(value, vType, CultureInfo.InvariantCulture);
				}
				else
				{
					return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value.ToString());
				}
			}
			catch (Exception ex)
			{
				throw new ConversionException('\'' + key + "' doesn't map to a " + typeof(T).Name + " object", ex);
			}
		}

		/// <summary>
		/// Get the value binding to a target key, and cast to <see cref="Double" /> type value .
		/// </summary>
		/// <param name="key">The sepecified key.</param>
		/// <returns>Returns <c>double</c> value associated with the sepecified key.</returns>
		/// <exception cref="NoSuchElementException">Thrown when target dosen't map to any object</exception>
		/// <exception cref="ConversionException">Thrown when the return value dosen't convert to double type.</exception>
		public double GetDouble(string key)
		{
			return GetValue<double>(key);
		}

		/// <summary>
		/// Gets the double value mapped to the <c>key</c> , or default value if not exist.
		/// </summary>
		/// <param name="key">The sepecified key.</param>
		/// <param name="defaultValue">The default double value when there is no resource associated with target key.</param>
		/// <returns>Return <c>double</c> value converted from target resource.</returns>
		/// <exception cref="ConversionException">Thrown when the return value dosen't convert to double type.</exception>
		public double GetDouble(string key, double defaultValue)
		{
			return GetValue<double>(key, defaultValue);
		}

		/// <summary>
		/// The typed getters below all route through GetValue. The one-argument forms throw
		/// NoSuchElementException on a missing key, the two-argument forms return the default, and
		/// both throw ConversionException on bad text.
		/// </summary>
		public float GetFloat(string key)
		{
			return GetValue<float>(key);
		}

		public float GetFloat(string key, float defaultValue)
		{
			return this.GetValue<float>(key, defaultValue);
		}

		/// <summary>
		/// Int32 parsing accepts whole numbers only: "12" gives 12, while "12.0" or "12,000" end in
		/// ConversionException.
		/// </summary>
		public int GetInt(string key)
		{
			return GetValue<int>(key);
		}

		public int GetInt(string key, int defaultValue)
		{
			return this.GetValue<int>(key, defaultValue);
		}

		public long GetLong(string key)
		{
			return GetValue<long>(key);
		}

		public long GetLong(string key, long defaultValue)
		{
			return this.GetValue<long>(key, defaultValue);
		}

		public short GetShort(string key)
		{
			return GetValue<short>(key);
		}

		public short GetShort(string key, short defaultValue)
		{
			return this.GetValue<short>(key, defaultValue);
		}

		/// <summary>
		/// Decimal text is read with the invariant culture, so the decimal separator is a dot.
		/// </summary>
		public decimal GetDecimal(string key)
		{
			return GetValue<decimal>(key);
		}

		public decimal GetDecimal(string key, decimal defaultValue)
		{
			return this.GetValue<decimal>(key, defaultValue);
		}

		public virtual void ClearProperty(string key)
		{
            // Clear, Copy, SetProperty and SetPropertySecure all call ClearProperty rather than
            // ClearPropertyDirect, so an override of ClearProperty applies to all of them.
            ClearPropertyDirect(key);
		}

		public virtual void Clear()
		{
            // The keys are copied into a list first, so clearing entries does not change the
            // collection that GetKeys is still enumerating.
            List<String> keyList = new List<string>();
			
			keyList.AddRange(this.GetKeys());
            foreach(String key in keyList)
            {
                ClearProperty(key);
            }

		}

		/// <summary>
		/// Adds the property values.
		/// </summary>
		/// <param name="key">The specified key.</param>
		/// <param name="value">The specified value.</param>
		/// <param name="delimiter">The delimiter.</param>
		private void AddPropertyValues(string key, object value, char delimiter)
		{
            // Each item the iterator yields becomes a separate AddPropertyDirect call under the
            // same key, so one value can produce several stored entries.
            IEnumerator iter = PropertyConvertor.ToIterator(value, delimiter);

            while (iter.MoveNext())
            {
                this.AddPropertyDirect(key, iter.Current);
            }
		}

		/// <summary>
		/// Gets the key value suffered by null place-holder .
		/// </summary>
		/// <param name="key">The target key.</param>
		/// <returns>String value wrapped by <see cref="ConfigurationUtil.STRING_HOLDER"/>.</returns>
		protected object ResolveContainerStore(string key)
		{
            //query value according to key.
			object value = GetProperty(key);

            // Lists are reduced here to their first element, which is how every scalar getter sees
            // a key with several values.
            if (value != null)
            {

                if (value.GetType().IsArray)
                {
                    // we have an array which does not contain any element 
                    // or whose first element is null....
                    Array values = (Array)value;

                    if (values.Length != 0)
                    {
                        value = values.GetValue(0);
                    }
                    else
                    {
                        value = null;
                    }
                }
                else if (value is IList)
                {
                    IList values = (IList)value;

                    // pay attention: a list can never wrap null
                    // directly, then no need for special settings.
                    if (values.Count == 0)
                    {
                        // An empty list is treated as missing, so callers return their default or
                        // throw just as they would for an absent key.
                        value = null;
                    }// list contains one of many elements 
                    else
                    {
                        IEnumerator it = values.GetEnumerator();

                        it.MoveNext();

                        // Only the first item is taken: for a key stored as ["a","b"], GetString
                        // returns "a".
                        value = it.Current;
                    }
                }
            }
			return value;
		}

        /// <summary>
        /// Get configuration and property codec.
        /// </summary>
        /// <returns>Returns <see cref="IPropertyCodec"/> instance.</returns>
        protected IPropertyCodec GetSecurityCodec()
        {
            return this.mCodec;
        }


        /// <summary>
        /// Sets the security codec.
        /// </summary>
        /// <param name="codec">The codec.</param>
        protected void SetSecurityCodec(IPropertyCodec codec)
        {
            // Replacing the codec affects later encoding and decoding only; values already stored
            // stay in the form the previous codec produced.
            this.mCodec = codec;
        }
		/// <summary>
		/// 子集合配置
		/// </summary>
		/// <param name="prefix">The prefix.</param>
		/// <returns></returns>
        public IConfiguration Subset(string prefix)
        {
           // The view is given this instance and "." as the separator, the same separator that
           // GetKeys(prefix) matches on.
           return new SubsetConfiguration(this, prefix, ".");
        }

		/// <summary>
		/// Gets or sets the value whether disbale splitting the string value value which includes <see cref="IConfiguration.DefaultDelimiter"/>.
		/// </summary>
		/// <value>
		/// if set to <c>true</c>, it means disbale parsing <see cref="IConfiguration.ListDelimiter"/>.
		/// </value>
        public virtual bool IsDelimiterParsingDisabled
        {
            get
            {
                return this.isDelimiterParsingDisabled;
            }
            set
            {
                this.isDelimiterParsingDisabled = value;
            }
        }

		/// <summary>
		/// Gets or sets a value indicating whether [throw When no property value mapped with sepecified key].
		/// <c>true</c>: throw  <see cref="NoSuchElementException"/>, otherwsie, return default .
		/// </summary>
		/// <value>
		///   <c>true</c> if [throw When no property value mapped with sepecified key]; otherwise, <c>false</c>.
		/// </value>
        public virtual bool IsThrowErrorOnMissing
        {
            get
            {
                return this.isThrowErrorOnMissing;
            }
            set
            {
                this.isThrowErrorOnMissing = value;
            }
        }

	}
}
