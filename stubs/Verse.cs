// A stand-in for the game host's Verse API, written from the mods' calls alone, with the host's own calls into them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using RimWorld;

namespace Verse
{
	public struct IntVec3
	{
		public int x, z;
		public IntVec3(int x, int z) { this.x = x; this.z = z; }
		public bool Impassable(Map map)
		{
			IntVec3 c = this;
			return map.things.Any(t => t.Position.Equals(c) && t.def.impassable);
		}
	}

	public class ThingDef
	{
		public List<CompProperties> comps = new List<CompProperties>();
		public IntVec3 size = new IntVec3(1, 1);
		public bool impassable;
	}

	public class Thing
	{
		static int nextID;
		public ThingDef def = new ThingDef();
		public Map Map;
		public IntVec3 Position;
		public int thingIDNumber = nextID++;
		public int HitPoints;
		public virtual void Tick() { }
		public bool IsHashIntervalTick(int interval) => (GenTicks.TicksGame + thingIDNumber) % interval == 0;
		/// <summary>
		/// Starts at Position and grows toward +x and +z with no rotation, so a 3-by-1 thing at (0,
		/// 0) covers x 0 to 2; the game's OccupiedRect centres the footprint on Position and turns
		/// it with the rotation.
		/// </summary>
		public IEnumerable<IntVec3> OccupiedRect()
		{
			for (int x = 0; x < def.size.x; x++)
				for (int z = 0; z < def.size.z; z++)
					yield return new IntVec3(Position.x + x, Position.z + z);
		}
	}

	public class ThingWithComps : Thing
	{
		public List<ThingComp> comps = new List<ThingComp>();
		public void Draw() { foreach (ThingComp c in comps) c.PostDraw(); }
	}

	public static class ThingMaker
	{
		/// <summary>
		/// Always makes a ThingWithComps, whereas the game's ThingMaker instantiates def.thingClass
		/// and runs its post-make setup.
		/// </summary>
		public static ThingWithComps MakeThing(ThingDef def)
		{
			var thing = new ThingWithComps { def = def };
			foreach (CompProperties props in def.comps)
			{
				var comp = (ThingComp)Activator.CreateInstance(props.compClass);
				comp.parent = thing;
				comp.props = props;
				thing.comps.Add(comp);
			}
			return thing;
		}
	}

	public class CompProperties { public Type compClass; }

	public class ThingComp
	{
		public ThingWithComps parent;
		public CompProperties props;
		public virtual void PostDraw() { }
	}

	// The renderer's stand-in: keeps what is drawn.
	public static class Renderer { public static List<(Thing thing, IntVec3 at, float size)> fires = new List<(Thing, IntVec3, float)>(); }

	public class Building : ThingWithComps { }

	public class Map
	{
		public List<Thing> things = new List<Thing>();
		public ThingGrid thingGrid;
		public MapPawns mapPawns;
		public Map() { thingGrid = new ThingGrid { map = this }; mapPawns = new MapPawns { map = this }; }
		public T Spawn<T>(T thing, IntVec3 cell) where T : Thing
		{
			thing.Map = this;
			thing.Position = cell;
			things.Add(thing);
			return thing;
		}
		/// <summary>
		/// Ticks every spawned thing on every tick, whereas the game's tick manager ticks things by
		/// their ticker type, some only every so many ticks.
		/// </summary>
		public void DoSingleTick()
		{
			GenTicks.TicksGame++;
			foreach (Thing t in things) t.Tick();
		}
	}

	public class ThingGrid
	{
		public Map map;
		public T ThingAt<T>(IntVec3 c) where T : Thing => map.things.OfType<T>().FirstOrDefault(t => t.Position.Equals(c));
	}

	public class MapPawns
	{
		public Map map;
		public IEnumerable<Pawn> FreeColonists => map.things.OfType<Pawn>();
	}

	public static class GenTicks
	{
		public const int TicksPerDay = 60000;
		public static int TicksGame;
	}

	public class Pawn : ThingWithComps, IBillGiver
	{
		public Pawn_FilthTracker filth = new Pawn_FilthTracker();
		public Pawn_ApparelTracker apparel = new Pawn_ApparelTracker();
		public RaceProperties RaceProps = new RaceProperties();
		public Pawn_SkillTracker skills = new Pawn_SkillTracker();
		public Pawn_WorkSettings workSettings = new Pawn_WorkSettings();
		public Pawn_HealthTracker health = new Pawn_HealthTracker();
		public Dictionary<StatDef, float> stats = new Dictionary<StatDef, float>();
		public BillStack BillStack { get; }
		public Pawn() { BillStack = new BillStack { billGiver = this }; }
		/// <summary>
		/// Reads the stored value, or 0 when it is unset, whereas the game computes stat values
		/// through the stat's worker.
		/// </summary>
		public float GetStatValue(StatDef stat, bool applyPostProcess) => stats.TryGetValue(stat, out float v) ? v : 0f;
		public override void Tick()
		{
			if (GenTicks.TicksGame % GenTicks.TicksPerDay == 0)
				foreach (Thing ap in apparel.WornApparel) apparel.TakeWearoutDamageForDay(ap);
		}
	}

	public class Corpse : ThingWithComps, IBillGiver
	{
		public Pawn InnerPawn;
		public BillStack BillStack { get; }
		public Corpse() { BillStack = new BillStack { billGiver = this }; }
	}

	public class RaceProperties { public bool Humanlike = true; }
	public class StatDef { }
	public class PawnCapacityDef { }
	public class WorkTypeDef { }

	public class Pawn_WorkSettings
	{
		public List<WorkTypeDef> active = new List<WorkTypeDef>();
		public bool WorkIsActive(WorkTypeDef w) => active.Contains(w);
	}

	public class Pawn_HealthTracker { public PawnCapacitiesHandler capacities = new PawnCapacitiesHandler(); }

	public class PawnCapacitiesHandler
	{
		public List<PawnCapacityDef> lost = new List<PawnCapacityDef>();
		public bool CapableOf(PawnCapacityDef capacity) => !lost.Contains(capacity);
	}

	public class EffecterDef
	{
		static List<EffecterDef> defs = new List<EffecterDef> { new EffecterDef { defName = "Surgery" } };
		public string defName;
		public static EffecterDef Named(string defName) => defs.Find(d => d.defName == defName);
	}

	public class JobDef { }

	public static class Log
	{
		public static List<string> Messages = new List<string>();
		/// <summary>
		/// Messages go into this list, not into the game's log window.
		/// </summary>
		public static void Message(string text) => Messages.Add(text);
		public static void Error(string text) => Messages.Add("Error: " + text);
	}

	public enum ProgramState { Entry, MapInitializing, Playing }
	public static class Current { public static ProgramState ProgramState; }

	public class ModMetaData
	{
		public string Name;
		public bool Active;
	}

	public static class ModsConfig { public static List<ModMetaData> ActiveModsInLoadOrder = new List<ModMetaData>(); }

	public static class GenText
	{
		public static bool EqualsIgnoreCase(this string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
	}

	public static class LongEventHandler
	{
		static List<Action> queued = new List<Action>();
		public static void ExecuteWhenFinished(Action action) => queued.Add(action);
		// The host's part: once loading is done, runs what was queued.
		public static void LoadingFinished()
		{
			foreach (Action action in queued) action();
			queued.Clear();
		}
	}

	public class StaticConstructorOnStartup : Attribute { }

	public static class StaticConstructorOnStartupUtility
	{
		// The host's start-up step: runs the static constructor of each marked type in the mods' assemblies.
		public static void CallAll(params Assembly[] mods)
		{
			foreach (Type t in mods.SelectMany(a => a.GetTypes()).Where(t => t.IsDefined(typeof(StaticConstructorOnStartup), false)))
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
		}
	}
}

namespace Verse.AI
{
	public enum HaulMode { Undefined, ToCellNonStorage }

	public class LocalTargetInfo
	{
		public Thing Thing;
		public static implicit operator LocalTargetInfo(Thing t) => new LocalTargetInfo { Thing = t };
	}

	public class Job
	{
		public JobDef def;
		public LocalTargetInfo targetA;
		public List<LocalTargetInfo> targetQueueB;
		public List<int> countQueue;
		public HaulMode haulMode;
		public RimWorld.Bill bill;
		public Job(JobDef def, LocalTargetInfo targetA) { this.def = def; this.targetA = targetA; }
	}
}

namespace Verse.Sound { public static class SoundStarter { } }
namespace Verse.AI.Group { public class Lord { } }
