using System;
using System.Linq;
using System.Reflection;

using Verse;
using RimWorld;

using UnityEngine;

namespace QualitySurgeon
{
	/// <summary>
	/// Runs inside the Unity loop: patches the bill routine once the game reaches Playing, and runs
	/// scheduled callbacks.
	/// </summary>
	public class ModInitializerComponent : MonoBehaviour
	{
		/// <summary>
		/// Static flags outlive level loads; detoured is never reset, because the routine must be
		/// patched at most once.
		/// </summary>
		private static bool detoured = false;
		private static bool designatorInjectionPerformed = false; // only needs to happen once for the entire game
		private static bool mapInitComplete = false;
		private static bool modActive = false; // is the mod loaded on the map (cache this known value)

		private static Action scheduledCallback;
		
		public static void ScheduleUpdateCallback(Action callback)
		{
			scheduledCallback = callback;
		}
			
		public void FixedUpdate()
		{
			// Rechecked every fixed step until a map is in play; returning early leaves
			// mapInitComplete false, so the check repeats.
			if (Current.ProgramState == ProgramState.Playing && !mapInitComplete)
			{
				modActive = modLoaded();
				if (!modActive) return;

				// detour is only done once (when the first map is loaded)
				if (!detoured)
				{
					detour(); // redirects WorkGiver_DoBill.TryStartNewDoBillJob
					detoured = true;
				}
				mapInitComplete = true; // mark complete after in game
			}

			// run the designator injection while the map is initializing
			if (modActive && Current.ProgramState == ProgramState.MapInitializing)
			{
				injectDesignators(); // run all the designator injections
			}
		}

		private void detour()
		{
			// Source is the game's private instance method; destination is the static extension
			// whose first parameter takes the place of this.
			MethodInfo patchWorkGiver_DoBill_MI = typeof(WorkGiver_DoBill).GetMethod("TryStartNewDoBillJob",  BindingFlags.NonPublic | BindingFlags.Instance);
			MethodInfo qualitySurgeon_MI = typeof(QualitySurgeon).GetMethod("TryStartNewDoBillJob",  BindingFlags.Public | BindingFlags.Static);
			if (!Detours.TryDetourFromTo(patchWorkGiver_DoBill_MI, qualitySurgeon_MI))
			{
				Log.Error("QualitySurgeon: Failed detour WorkGiver_DoBill.TryStartNewDoBillJob");
			}
			else
			{
				Log.Message("QualitySurgeon: detour WorkGiver_DoBill.TryStartNewDoBillJob");
			}
		}

		private bool modLoaded()
		{
			// Matched by name without regard to case, and only if that mod entry is active.
			return ModsConfig.ActiveModsInLoadOrder.ToList().Exists(mc => "QualitySurgeon".EqualsIgnoreCase(mc.Name) && mc.Active);
		}

		private void injectDesignators()
		{
			if (designatorInjectionPerformed) return; // NO OP, this is done once per game

			designatorInjectionPerformed = true;
		}

		/// <summary>
		/// Runs the scheduled callback, if any, once within the
		/// game loop context and then clears it.
		/// </summary>
		public void Update()
		{
			// run the scheduled callback if needed
			if (scheduledCallback != null)
			{
				// Cleared before running so a callback that schedules another is not lost or run
				// twice in one frame.
				Action action = scheduledCallback;
				scheduledCallback = null;
				// run it, we have proper unity3d context
				action();
			}
		}

		/// <summary>
		/// Called by unity when a level was changed, resets the
		/// per-map state so it is re-initialized on the new level
		/// </summary>
		public void OnLevelWasLoaded()
		{
			// The detour flag is deliberately left alone; only per-map state is cleared.
			designatorInjectionPerformed = false;
			mapInitComplete = false;
		}
	}
}
