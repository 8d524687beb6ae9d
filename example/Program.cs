// The start: does the game's part to reach each mod's code, and prints what each mod did.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

static class Program
{
	/// <summary>
	/// Runs one scenario per mod in a single process; static state such as GenTicks.TicksGame,
	/// Log.Messages and GameObject.live carries over into the next scenario.
	/// </summary>
	static void Main()
	{
		// Comps are made and drawn in props order, so the fire lines show size 0.5, then 1.5, both
		// at (3, 4).
		var torch = ThingMaker.MakeThing(new ThingDef { comps = { new CompProperties_Fire2Overlay { fireSize = 0.5f }, new CompProperties_Fire3Overlay { fireSize = 1.5f } } });
		torch.Position = new IntVec3(3, 4);
		torch.Draw();
		foreach (ThingComp c in torch.comps) Console.WriteLine("001: comp " + c.GetType().Name);
		foreach (var f in Renderer.fires) Console.WriteLine($"001: fire drawn at ({f.at.x}, {f.at.z}), size {f.size}");

		var map = new Map();
		// The 2-by-1 mat covers (0, 0) and (1, 0): the first two pawns stand on it, and the one at
		// x 2 should keep all 5 filth.
		map.Spawn(new CYRINO.Building_DoorMat { def = { size = new IntVec3(2, 1) } }, new IntVec3(0, 0));
		var pawns = Enumerable.Range(0, 3).Select(x => map.Spawn(new Pawn { filth = { carried = 5 } }, new IntVec3(x, 0))).ToList();
		for (int i = 0; i < 30; i++) map.DoSingleTick();
		foreach (Pawn p in pawns) Console.WriteLine($"002: pawn at ({p.Position.x}, {p.Position.z}) filth 5 -> {p.filth.carried}");

		map = new Map();
		var patient = map.Spawn(new Pawn(), new IntVec3(0, 0));
		var surgery = new RecipeDef { effectWorking = EffecterDef.Named("Surgery"), ingredients = { new ThingAmount(new Thing(), 1), new ThingAmount(new Thing(), 2) } };
		patient.BillStack.Bills.Add(new Bill_Medical { recipe = surgery });
		var doctors = new[] { 0.9f, 0.7f, 0.4f }.Select((chance, i) => map.Spawn(new Pawn { stats = { [StatDefOf.MedicalSurgerySuccessChance] = chance }, workSettings = { active = { WorkTypeDefOf.Doctor } } }, new IntVec3(i + 1, 0))).ToList();
		// With the 0.9 doctor taken off Doctor work, the 0.7 doctor is the best able one and the
		// only one expected to get a job.
		doctors[0].workSettings.active.Clear();
		new QualitySurgeon.ModInitializer();
		LongEventHandler.LoadingFinished();
		if (RuntimeInformation.ProcessArchitecture == Architecture.X64) ModsConfig.ActiveModsInLoadOrder.Add(new ModMetaData { Name = "QualitySurgeon", Active = true });
		else Console.WriteLine("003: the detour writes x86-64 machine code, so on " + RuntimeInformation.ProcessArchitecture + " the mod stays inactive");
		Current.ProgramState = ProgramState.Playing;
		// Frame sends FixedUpdate, then Update, to the live components; with the game Playing and
		// the mod listed, this is where the detour is installed and logged.
		Engine.Frame();
		Log.Messages.ForEach(m => Console.WriteLine("003: log: " + m));
		var workGiver = new WorkGiver_DoBill();
		foreach (Pawn d in doctors)
		{
			Job job = workGiver.JobOnThing(d, patient);
			Console.WriteLine($"003: doctor with chance {d.stats[StatDefOf.MedicalSurgerySuccessChance]} gets " + (job == null ? "no job" : $"DoBill with ingredients {string.Join(", ", job.countQueue)}"));
		}

		map = new Map();
		var wearer = map.Spawn(new Pawn { apparel = { WornApparel = { new Thing { HitPoints = 100 }, new Thing { HitPoints = 80 } } } }, new IntVec3(0, 0));
		StaticConstructorOnStartupUtility.CallAll(Assembly.Load("004_LantaTra"));
		Console.WriteLine("004: apparel hit points before: " + string.Join(", ", wearer.apparel.WornApparel.Select(a => a.HitPoints)));
		// Pawn.Tick wears apparel each time TicksGame hits a multiple of TicksPerDay, so three
		// days of ticks cross three such ticks.
		for (int i = 0; i < 3 * GenTicks.TicksPerDay; i++) map.DoSingleTick();
		Console.WriteLine("004: after three days: " + string.Join(", ", wearer.apparel.WornApparel.Select(a => a.HitPoints)));
	}
}
