/*
 * Empty Layer subclass that adds no members of its own.
 */
namespace Tiled2Unity
{
    public class GroupLayer : Layer
    {
        public GroupLayer()
        {
        }
    }
}
