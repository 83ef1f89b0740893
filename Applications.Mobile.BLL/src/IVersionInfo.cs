/*
 * Exposes three read-only string properties: Name, Build and Version.
 */
namespace Applications.Mobile.BLL
{
    public interface IVersionInfo
    {
        string Name { get; }
        string Build { get; }
        string Version { get; }
    }
}
