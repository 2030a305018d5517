// Stand-in for the old (0.x) ResourceManager's IResourceLocation (UnityEngine.ResourceManagement.ResourceLocations):
// a location whose InternalId is the address (or scene name) loaded.
namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }
    }
}
