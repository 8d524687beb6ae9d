// A stand-in for the game host's RimWorld API, written from the mods' calls alone, with the host's own calls into them.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Verse;
using Verse.AI;

namespace RimWorld
{
	public class CompProperties_FireOverlay : CompProperties { public float fireSize = 1f; }

	public class CompFireOverlay : ThingComp
	{
		/// <summary>
		/// Records the draw in Renderer.fires instead of drawing a fire graphic as the game's
		/// CompFireOverlay does.
		/// </summary>
		public override void PostDraw() => Renderer.fires.Add((parent, parent.Position, ((CompProperties_FireOverlay)props).fireSize));
	}

	public class Pawn_FilthTracker
	{
		public int carried;
		void TryDropFilth() { if (carried > 0) carried--; }
	}

	public class Pawn_ApparelTracker
	{
		public List<Thing> WornApparel = new List<Thing>();
		/// <summary>
		/// Each call here removes exactly one hit point, whereas the game's tracker derives the
		/// damage from the apparel's wear rate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TakeWearoutDamageForDay(Thing ap) => ap.HitPoints--;
	}

	public class Pawn_SkillTracker { }

	public interface IBillGiver { BillStack BillStack { get; } }

	public class BillStack
	{
		public IBillGiver billGiver;
		public List<Bill> Bills = new List<Bill>();
	}

	public class Bill { public RecipeDef recipe; }
	public class Bill_Medical : Bill { }

	public class RecipeDef
	{
		public StatDef efficiencyStat;
		public EffecterDef effectWorking;
		public List<ThingAmount> ingredients = new List<ThingAmount>();
	}

	public class ThingAmount
	{
		public Thing thing;
		public int count;
		public ThingAmount(Thing thing, int count) { this.thing = thing; this.count = count; }
	}

	public abstract class ITab { protected abstract void FillTab(); }

	public static class StatDefOf { public static StatDef MedicalSurgerySuccessChance = new StatDef(); }
	public static class PawnCapacityDefOf { public static PawnCapacityDef Manipulation = new PawnCapacityDef(), Moving = new PawnCapacityDef(); }
	public static class WorkTypeDefOf { public static WorkTypeDef Doctor = new WorkTypeDef(); }
	public static class JobDefOf { public static JobDef DoBill = new JobDef(), HaulToCell = new JobDef(); }

	public class WorkGiver_DoBill
	{
		private List<ThingAmount> chosenIngThings = new List<ThingAmount>();

		// The host's entry: chooses the ingredients for the giver's bill, then starts the job.
		public Job JobOnThing(Pawn pawn, Thing thing)
		{
			var giver = (IBillGiver)thing;
			Bill bill = giver.BillStack.Bills[0];
			chosenIngThings.Clear();
			chosenIngThings.AddRange(bill.recipe.ingredients);
			return TryStartNewDoBillJob(pawn, bill, giver);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Job TryStartNewDoBillJob(Pawn pawn, Bill bill, IBillGiver giver) => new Job(JobDefOf.DoBill, (Thing)giver) { bill = bill };
	}

	public static class WorkGiverUtility
	{
		public static Job HaulStuffOffBillGiverJob(Pawn pawn, IBillGiver giver, Thing thingToIgnore)
		{
			var g = (Thing)giver;
			Thing item = pawn.Map.things.FirstOrDefault(t => t != g && t != thingToIgnore && !(t is Pawn) && t.Position.Equals(g.Position));
			return item == null ? null : new Job(JobDefOf.HaulToCell, item);
		}
	}
}
