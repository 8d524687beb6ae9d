/*
 * Patches Pawn_ApparelTracker.TakeWearoutDamageForDay at startup with a Harmony prefix that keeps
 * the original from running.
 */
using RimWorld;
using Verse;
using Harmony;

namespace LantaTra
{
    [StaticConstructorOnStartup]
    internal static class HarmonyEverlastingApparel
    {
	static HarmonyEverlastingApparel()
	{
		// Runs once at load; only a prefix is applied, no postfix.
		HarmonyInstance.Create("rimworld.velriren.everlastingapparel").Patch(
            AccessTools.Method(typeof (Pawn_ApparelTracker), nameof(Pawn_ApparelTracker.TakeWearoutDamageForDay), null, null), 
			new HarmonyMethod(typeof(HarmonyEverlastingApparel).GetMethod(nameof(TakeWearoutDamageForDay_PreFix))), null);
	}

        public static bool TakeWearoutDamageForDay_PreFix(Pawn_ApparelTracker __instance, Thing ap)
        {
            // Returning false makes Harmony skip the original, so no daily wear-out damage is
            // applied.
            return false;
        }
    }
}
