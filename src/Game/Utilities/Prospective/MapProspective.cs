/*
 * A singleton that forwards scale requests to the IMapProspectiveAdapter on its own GameObject. It
 * looks the adapter up on first use and caches it.
 */
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Utilities.Prospective
{
    [RequireComponent(typeof(IMapProspectiveAdapter))]
    public class MapProspective : Singleton<MapProspective>
    {
        IMapProspectiveAdapter adapter; 

        public void Apply(Transform item, float baseSize)
        {
            if (adapter == null)
            {
                adapter = GetComponent<IMapProspectiveAdapter>();
            }
            adapter.Apply(item, baseSize);
        }
    }
}
