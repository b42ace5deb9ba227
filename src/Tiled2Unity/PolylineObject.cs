/*
 * Empty TmxObject subclass for polyline objects that adds no members.
 */
namespace Tiled2Unity
{
    public class PolylineObject : TmxObject
    {
        public PolylineObject()
        {
        }
    }
}
