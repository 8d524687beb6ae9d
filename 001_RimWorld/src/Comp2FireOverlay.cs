/*
 * Adds no members, so drawing and fireSize handling come from CompFireOverlay.
 */
namespace RimWorld
{
    public class Comp2FireOverlay : CompFireOverlay
    {
    }
}
