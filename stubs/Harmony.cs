// A replacement for the Harmony 1 API that the mods call, handing on to Lib.Harmony 2 (HarmonyLib), which does the patching.
using System;
using System.Reflection;

namespace Harmony
{
	public class HarmonyInstance : HarmonyLib.Harmony
	{
		HarmonyInstance(string id) : base(id) { }
		public static HarmonyInstance Create(string id) => new HarmonyInstance(id);
	}

	public class HarmonyMethod : HarmonyLib.HarmonyMethod
	{
		public HarmonyMethod(MethodInfo method) : base(method) { }
	}

	public static class AccessTools
	{
		public static MethodInfo Method(Type type, string name, Type[] parameters, Type[] generics) => HarmonyLib.AccessTools.Method(type, name, parameters, generics);
	}
}
