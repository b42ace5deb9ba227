/*
 * Empty TmxObject subclass for circle objects that adds no members.
 */
namespace Tiled2Unity
{
    public class CircleObject : TmxObject
    {
        public CircleObject()
        {
        }
    }
}
