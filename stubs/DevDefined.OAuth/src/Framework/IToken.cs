/*
 * Stand-in for DevDefined.OAuth (not served by NuGet): an OAuth 1.0 token, as the Xero export
 * screens pass it around. Only the members the stand-in's own signing reads.
 */
namespace DevDefined.OAuth.Framework
{
    public interface IToken
    {
        string Token { get; set; }

        string TokenSecret { get; set; }
    }
}
