namespace RENDALOR.Configuration
{
	/// <summary>
	/// This is the default page for the basic codec - no encoding of the xml-config
	/// </summary>
	public class BaseSecurityCodec : IPropertyCodec
	{
		public object Encode(object value)
		{
			return value;
		}
		
		public object Decode(object value)
		{
			return value;
		}
	}
}
