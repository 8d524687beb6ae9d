/*
 * Checks each mod against the stubs with xUnit: the fire overlay comps, the door mat's filth
 * cleaning, the surgeon's detour and its choice of doctor, the update callback, the detour's null
 * guard and apparel wear. The tests share static state such as GenTicks.TicksGame, Log.Messages,
 * GameObject.live and Renderer.fires. Some tests prepare for that first, for example by clearing
 * fires or stepping to a day boundary. xUnit runs the tests of one class one at a time, so this
 * state is not touched concurrently.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;
using Xunit;
using QS = QualitySurgeon.QualitySurgeon;

public class X64FactAttribute : FactAttribute
{
	/// <summary>
	/// Setting Skip makes xUnit report the test as skipped, not run, on other architectures.
	/// </summary>
	public X64FactAttribute()
	{
		if (RuntimeInformation.ProcessArchitecture != Architecture.X64) Skip = "Detours.TryDetourFromTo writes x86-64 machine code";
	}
}

public class Tests
{
	[Fact]
	public void FireOverlaysAreMadeAndDrawnWithTheirOwnSizes()
	{
		var thing = ThingMaker.MakeThing(new ThingDef { comps = { new CompProperties_Fire2Overlay { fireSize = 0.5f }, new CompProperties_Fire3Overlay { fireSize = 2f } } });
		// fires is static and shared, so it is emptied before drawing; the sizes then follow comp
		// order, 0.5 then 2.
		Renderer.fires.Clear();
		thing.Draw();
		Assert.IsType<Comp2FireOverlay>(thing.comps[0]);
		Assert.IsType<Comp3FireOverlay>(thing.comps[1]);
		Assert.Equal(new[] { 0.5f, 2f }, Renderer.fires.Select(f => f.size));
		Assert.All(Renderer.fires, f => Assert.Same(thing, f.thing));
	}

	[Fact]
	public void DoorMatTakesFilthOfPawnsOnItsPassableCells()
	{
		var map = new Map();
		map.Spawn(new CYRINO.Building_DoorMat { def = { size = new IntVec3(3, 1) } }, new IntVec3(0, 0));
		// The 3-by-1 mat covers x 0 to 2, and this thing makes (2, 0) impassable. Only the pawn at
		// (1, 0) loses filth, with two drops ten ticks apart in 20 ticks taking it from 5 to 3.
		// The pawn at x 3 is off the mat.
		map.Spawn(new Thing { def = { impassable = true } }, new IntVec3(2, 0));
		Pawn on = map.Spawn(new Pawn { filth = { carried = 5 } }, new IntVec3(1, 0));
		Pawn off = map.Spawn(new Pawn { filth = { carried = 5 } }, new IntVec3(3, 0));
		Pawn blocked = map.Spawn(new Pawn { filth = { carried = 5 } }, new IntVec3(2, 0));
		var drops = new List<int>();
		for (int i = 0; i < 20; i++)
		{
			int before = on.filth.carried;
			map.DoSingleTick();
			if (on.filth.carried < before) drops.Add(GenTicks.TicksGame);
		}
		Assert.Equal(3, on.filth.carried);
		Assert.Equal(10, drops[1] - drops[0]);
		Assert.Equal(5, off.filth.carried);
		Assert.Equal(5, blocked.filth.carried);
	}

	static Pawn Doctor(Map map, float chance, int x) =>
		map.Spawn(new Pawn { stats = { [StatDefOf.MedicalSurgerySuccessChance] = chance }, workSettings = { active = { WorkTypeDefOf.Doctor } } }, new IntVec3(x, 0));

	[X64Fact]
	public void StartUpDetoursTheBillWorkGiverOnceForTheBestDoctor()
	{
		var map = new Map();
		Pawn patient = map.Spawn(new Pawn(), new IntVec3(0, 0));
		patient.BillStack.Bills.Add(new Bill_Medical { recipe = new RecipeDef { efficiencyStat = StatDefOf.MedicalSurgerySuccessChance } });
		Pawn best = Doctor(map, 0.9f, 1), other = Doctor(map, 0.5f, 2);
		new QualitySurgeon.ModInitializer();
		LongEventHandler.LoadingFinished();
		// Construction plus LoadingFinished leaves exactly one kept GameObject, which therefore
		// survives the LoadLevel below.
		Assert.Equal("QualitySurgeonLoader", GameObject.live.Single(g => g.kept).name);
		ModsConfig.ActiveModsInLoadOrder.Add(new ModMetaData { Name = "qualitysurgeon", Active = true });
		Current.ProgramState = ProgramState.Playing;
		Engine.Frame();
		Engine.LoadLevel();
		Engine.Frame();
		// Two frames around a level load still log the detour only once.
		Assert.Single(Log.Messages, "QualitySurgeon: detour WorkGiver_DoBill.TryStartNewDoBillJob");
		var workGiver = new WorkGiver_DoBill();
		Assert.Equal(JobDefOf.DoBill, workGiver.JobOnThing(best, patient).def);
		// Through the detour, the 0.9 doctor gets the job and the 0.5 doctor gets none.
		Assert.Null(workGiver.JobOnThing(other, patient));
	}

	[Fact]
	public void SurgeryIsKeptForTheBestAbleDoctor()
	{
		var map = new Map();
		Pawn patient = Doctor(map, 1f, 0);
		var ingredients = new List<ThingAmount> { new ThingAmount(new Thing(), 3), new ThingAmount(new Thing(), 1) };
		var bill = new Bill_Medical { recipe = new RecipeDef { effectWorking = EffecterDef.Named("Surgery"), ingredients = ingredients } };
		patient.BillStack.Bills.Add(bill);
		Pawn best = Doctor(map, 0.6f, 1), other = Doctor(map, 0.5f, 2);
		Pawn idle = Doctor(map, 0.9f, 3), lame = Doctor(map, 0.8f, 4), clumsy = Doctor(map, 0.7f, 5);
		idle.workSettings.active.Clear();
		lame.health.capacities.lost.Add(PawnCapacityDefOf.Moving);
		clumsy.health.capacities.lost.Add(PawnCapacityDefOf.Manipulation);
		var workGiver = new WorkGiver_DoBill();
		// Fills the work giver's private chosenIngThings, which the mod's method turns into
		// targetQueueB and countQueue (3 and 1).
		workGiver.JobOnThing(best, patient); // chooses the bill's ingredients
		// Refused: a weaker doctor, one without Doctor work, one who lost Moving, one who lost
		// Manipulation, and the patient itself, even though its chance of 1 is the highest.
		foreach (Pawn p in new[] { other, idle, lame, clumsy, patient }) Assert.Null(QS.TryStartNewDoBillJob(workGiver, p, bill, patient));
		Job job = QS.TryStartNewDoBillJob(workGiver, best, bill, patient);
		Assert.Equal(JobDefOf.DoBill, job.def);
		Assert.Same(bill, job.bill);
		Assert.Equal(HaulMode.ToCellNonStorage, job.haulMode);
		Assert.Equal(ingredients.Select(i => i.thing), job.targetQueueB.Select(t => t.Thing));
		Assert.Equal(new[] { 3, 1 }, job.countQueue);

		var tending = new Bill_Medical { recipe = new RecipeDef() };
		// With neither the Surgery effecter nor the surgery stat on the recipe, the weaker doctor
		// is not refused.
		Assert.Equal(JobDefOf.DoBill, QS.TryStartNewDoBillJob(workGiver, other, tending, patient).def);

		// An item on the patient's cell turns the best doctor's job into hauling that item away.
		Thing item = map.Spawn(new Thing(), patient.Position);
		Job haul = QS.TryStartNewDoBillJob(workGiver, best, bill, patient);
		Assert.Equal(JobDefOf.HaulToCell, haul.def);
		Assert.Same(item, haul.targetA.Thing);

		// The patient is refused for its own corpse despite its chance of 1; the item at (0, 0) is
		// not on the corpse's cell, so no haul job comes first.
		Corpse corpse = map.Spawn(new Corpse { InnerPawn = patient }, new IntVec3(6, 0));
		Assert.Null(QS.TryStartNewDoBillJob(workGiver, patient, bill, corpse));
		Assert.Equal(JobDefOf.DoBill, QS.TryStartNewDoBillJob(workGiver, best, bill, corpse).def);
	}

	[Fact]
	public void ScheduledCallbackRunsOnceInTheNextUpdate()
	{
		int runs = 0;
		var component = new QualitySurgeon.ModInitializerComponent();
		QualitySurgeon.ModInitializerComponent.ScheduleUpdateCallback(() => runs++);
		Assert.Equal(0, runs);
		// The callback waits for Update and runs only once, even with two Update calls.
		component.Update();
		component.Update();
		Assert.Equal(1, runs);
	}

	[Fact]
	public void DetourWithoutSourceOrDestinationPatchesNothing()
	{
		MethodInfo method = typeof(QS).GetMethod("TryStartNewDoBillJob");
		Assert.False(QualitySurgeon.Detours.TryDetourFromTo(null, method));
		Assert.False(QualitySurgeon.Detours.TryDetourFromTo(method, null));
	}

	[Fact]
	public void WornApparelKeepsItsHitPointsOnceTheGameHasStarted()
	{
		var map = new Map();
		var apparel = new Thing { HitPoints = 100 };
		map.Spawn(new Pawn { apparel = { WornApparel = { apparel } } }, new IntVec3(0, 0));
		while (GenTicks.TicksGame % GenTicks.TicksPerDay != 0) map.DoSingleTick();
		// The loop above left TicksGame on a day boundary, so these 60000 ticks reach exactly one
		// multiple of TicksPerDay: one wear call, taking the hit points from 100 to 99.
		for (int i = 0; i < GenTicks.TicksPerDay; i++) map.DoSingleTick();
		Assert.Equal(99, apparel.HitPoints);
		// Once the marked static constructors have run, three more days leave the hit points at
		// 99.
		StaticConstructorOnStartupUtility.CallAll(Assembly.Load("004_LantaTra"));
		for (int i = 0; i < 3 * GenTicks.TicksPerDay; i++) map.DoSingleTick();
		Assert.Equal(99, apparel.HitPoints);
	}
}
