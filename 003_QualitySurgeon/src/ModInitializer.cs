using System;

using UnityEngine;

using Verse;
using RimWorld;

namespace QualitySurgeon
{
	/// <summary>
	/// Derives from ITab only so the game constructs it while loading definitions, giving a hook to
	/// schedule startup.
	/// </summary>
	public class ModInitializer : ITab
	{
		private static GameObject obj;

		/// <summary>
		/// May be constructed more than once; obj stays null until createLoader runs, so an instance built
		/// before then can still schedule another run.
		/// </summary>
		public ModInitializer()
		{
			// Only schedule to run once, the loader object
			// is created a single time and kept across levels
			if (obj == null)
			{
				// run createLoader when the map and all static constructors are initialized
				LongEventHandler.ExecuteWhenFinished(createLoader);
			}
		}

		public void createLoader()
		{
			// We create a dummy component that runs within the
			// game loop, so code can be executed in the right context.
			obj = new GameObject ("QualitySurgeonLoader");
			obj.AddComponent<ModInitializerComponent>();

			// Kept alive across level loads so the component's one-time detour and per-level
			// resets keep working.
			UnityEngine.Object.DontDestroyOnLoad(obj);
		}

		protected override void FillTab()
		{
			// do nothing.
		}
	}
}
