/*
 * Stand-in for DevDefined.OAuth (not served by NuGet): the token store a Xero session is created
 * with. Nothing reads it back, so it holds nothing.
 */
namespace DevDefined.OAuth.Storage.Basic
{
    public class InMemoryTokenRepository
    {
    }
}
