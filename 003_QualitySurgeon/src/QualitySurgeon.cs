using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;


using Verse;
using RimWorld;
using Verse.Sound;
using Verse.AI;
using UnityEngine;
using Verse.AI.Group;

namespace QualitySurgeon
{
	/// <summary>
	/// Replacement for WorkGiver_DoBill.TryStartNewDoBillJob; its signature must stay compatible
	/// with that method for the patched jump.
	/// </summary>
	public static class QualitySurgeon
	{
		private static EffecterDef surgeryEffecterDef;

		/// <summary>
		/// Attempts to create a new DoBill job for this pawn, working on this bill.
		/// Surgery bills are only taken by the best available doctor.
		/// </summary>
		/// <param name="pawn">The pawn that would do the bill</param>
		/// <param name="bill">The bill to work on</param>
		public static Job TryStartNewDoBillJob(this WorkGiver_DoBill self, Pawn pawn, Bill bill, IBillGiver giver)
		{
			// only do for tending corpses and living pawns and surgery check
			if (checkForDoc(pawn, giver, bill)) return null;

			// inject hauling to surgery bill take (hopefully in the right order)
			Job job = WorkGiverUtility.HaulStuffOffBillGiverJob(pawn, giver, null);
			// Clearing items off the bill giver comes first, as in the game's routine.
			if (job != null)
			{
				return job;
			}
			Job doBillJob = new Job(JobDefOf.DoBill, (Thing)giver);
			// Reads the ingredients the work giver chose just before calling this; the list's
			// order and counts are carried into the job.
			List<ThingAmount> chosenIngThings = reflectchosenIngThings(self);
			doBillJob.targetQueueB = new List<LocalTargetInfo>(chosenIngThings.Count);
			doBillJob.countQueue = new List<int>(chosenIngThings.Count);
			for (int j = 0; j < chosenIngThings.Count; j++)
			{
				doBillJob.targetQueueB.Add(chosenIngThings[j].thing);
				doBillJob.countQueue.Add(chosenIngThings[j].count);
			}
			doBillJob.haulMode = HaulMode.ToCellNonStorage;
			doBillJob.bill = bill;
			return doBillJob;
		}

		private static List<ThingAmount> reflectchosenIngThings(WorkGiver_DoBill workGiverBill)
		{
			return (List<ThingAmount>) typeof(WorkGiver_DoBill)
				.GetField ("chosenIngThings", BindingFlags.NonPublic | BindingFlags.Instance)
				.GetValue(workGiverBill);
		}

		/// <summary>
		/// Only for humanoids and medical bills
		/// </summary>
		/// <returns><c>true</c>, if the pawn is not the best doctor for this surgery, <c>false</c> otherwise.</returns>
		/// <param name="pawn">Pawn.</param>
		private static bool checkForDoc(Pawn pawn, IBillGiver billGiver, Bill bill)
		{
			// only humans
			if (!billGiver.GetType().Equals(typeof(Pawn)) && !bill.GetType().Equals(typeof(Bill_Medical)))
			{
				return false;
			}

			// if it's not a surgery, then it's medical tending
			RecipeDef recipe = bill.recipe;
			if (!StatDefOf.MedicalSurgerySuccessChance.Equals(recipe.efficiencyStat) 
				&& !getSurgeryEffecterDef().Equals(recipe.effectWorking))
			{
				return false;
			}
			// match bestmedic in #RecipeWorkerCounter::CanProvideIngredient () 
			// Best is the highest surgery success chance among free humanlike colonists with
			// Doctor work active who can move and manipulate. If none qualifies, bestMedic is null
			// and every pawn is held back.
			Pawn bestMedic = pawn.Map.mapPawns.FreeColonists
				.Where (p => checkPawn(p) && pawnCapable(p) && !p.Equals(GiverPawn (billGiver)))
					.OrderByDescending (p => p.GetStatValue(StatDefOf.MedicalSurgerySuccessChance, true))
						.FirstOrDefault ();

			// if this pawn is not the best, let the auto exec work
			if(!pawn.Equals(bestMedic))
			{
				return true;
			}
			return false;
		}

		private static EffecterDef getSurgeryEffecterDef()
		{
			// Looked up once and cached; a missing def logs an error on each call while it stays
			// null.
			if (surgeryEffecterDef == null)
			{
				surgeryEffecterDef = EffecterDef.Named("Surgery");
			}
			if (surgeryEffecterDef == null)
			{
				Log.Error ("QualitySurgeon: EffecerDef Surgery not found");
			}
			return surgeryEffecterDef;
		}

		private static bool pawnCapable(Pawn p)
		{
			PawnCapacitiesHandler capacities = p.health.capacities;
			return capacities.CapableOf(PawnCapacityDefOf.Manipulation) 
				&& capacities.CapableOf(PawnCapacityDefOf.Moving);
		}
		private static bool checkPawn(Pawn p)
		{
			return p.RaceProps.Humanlike && p.skills != null && p.workSettings.WorkIsActive (WorkTypeDefOf.Doctor);
		}

		// from #RecipeWorkerCounter::GiverPawn
		private static Pawn GiverPawn(IBillGiver billGiver)
		{
			// Bills on a corpse belong to its inner pawn; any other giver throws.
			Pawn pawn = billGiver.BillStack.billGiver as Pawn;
			Corpse corpse = billGiver.BillStack.billGiver as Corpse;
			if (corpse != null)
			{
				pawn = corpse.InnerPawn;
			}
			if (pawn == null)
			{
				throw new InvalidOperationException("Medical bill on non-pawn.");
			}
			return pawn;
		}
	}
}
