/*
 * Empty TmxObject subclass for rectangle objects that adds no members.
 */
namespace Tiled2Unity
{
    public class RectangleObject : TmxObject
    {
        public RectangleObject()
        {
        }
    }
}
