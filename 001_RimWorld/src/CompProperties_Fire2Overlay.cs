/*
 * Reuses the inherited fire overlay properties but sets compClass to Comp2FireOverlay on
 * construction.
 */
using Verse;

namespace RimWorld
{
    public class CompProperties_Fire2Overlay : CompProperties_FireOverlay
    {
        public CompProperties_Fire2Overlay()
        {
            compClass = typeof(Comp2FireOverlay);
        }
    }
}
