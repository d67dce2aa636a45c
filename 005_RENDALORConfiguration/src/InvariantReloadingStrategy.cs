/*
 * A reloading strategy that ignores its configuration and never reports that reloading is
 * required.
 */
namespace RENDALOR.Configuration
{
	public class InvariantReloadingStrategy : IReloadingStrategy
	{
		public void SetConfiguration(IFileConfiguration configuration)
		{
		}
		public void Init()
		{
		}
		public bool ReloadingRequired
		{
			get
			{
				return false;
			}
		}
	}
}
