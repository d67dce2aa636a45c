/*
 * Pairs a reader that returns an integer for a string key with a writer that stores an integer
 * under a string key.
 */
namespace Workforce.Views.Interfaces
{
    public interface IIconPositioner
    {
        int IconRegistryReader(string keyName);
        void IconRegistryWriter(string keyName, int value);
    }
}
