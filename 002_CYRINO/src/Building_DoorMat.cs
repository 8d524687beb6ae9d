using System.Reflection;
using RimWorld;
using Verse;

namespace CYRINO
{
	public class Building_DoorMat : Building
	{
		public override void Tick()
		{
			base.Tick();

			// Work runs once every 10 ticks, offset per building by its hash, to spread the load.
			if (!this.IsHashIntervalTick(10))
			{
				return;
			}

			foreach (IntVec3 position in this.OccupiedRect())
			{
				if (position.Impassable(this.Map))
				{
					continue;
				}

				// Only the first pawn found on each cell is handled.
				Pawn pawn = this.Map.thingGrid.ThingAt<Pawn>(position);
				if (pawn == null)
				{
					continue;
				}

				// Reflection reaches the non-public, parameterless TryDropFilth on the pawn's
				// filth tracker.
				MethodInfo tryDropFilth = pawn.filth.GetType().GetMethod("TryDropFilth", BindingFlags.Instance | BindingFlags.NonPublic);
				tryDropFilth.Invoke(pawn.filth, null);
			}
		}
	}
}
