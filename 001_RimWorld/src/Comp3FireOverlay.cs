/*
 * Declares nothing new; it draws the way CompFireOverlay does, using its own props.
 */
namespace RimWorld
{
    public class Comp3FireOverlay : CompFireOverlay
    {
    }
}
