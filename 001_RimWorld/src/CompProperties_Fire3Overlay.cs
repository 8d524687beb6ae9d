/*
 * Reuses the inherited fire overlay properties but sets compClass to Comp3FireOverlay on
 * construction.
 */
using Verse;

namespace RimWorld
{
    public class CompProperties_Fire3Overlay : CompProperties_FireOverlay
    {
        public CompProperties_Fire3Overlay()
        {
            compClass = typeof(Comp3FireOverlay);
        }
    }
}
