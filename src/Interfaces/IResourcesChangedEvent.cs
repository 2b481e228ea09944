/*
 * Callback that hands listeners a CityResources object when resources change.
 */
using Classes;

namespace Interfaces
{
    public interface IResourcesChangedEvent
    {
        public void OnResourcesChanged(CityResources resources);
    }
}
