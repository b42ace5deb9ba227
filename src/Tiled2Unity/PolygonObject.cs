/*
 * Empty TmxObject subclass for polygon objects that adds no members.
 */
namespace Tiled2Unity
{
    public class PolygonObject : TmxObject
    {
        public PolygonObject()
        {
        }
    }
}
