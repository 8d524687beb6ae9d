// A stand-in for the game host's Unity engine: GameObjects with components, the frame loop and level loads.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
	}

	public class MonoBehaviour : Object { }

	public class GameObject : Object
	{
		public static List<GameObject> live = new List<GameObject>();
		public string name;
		public bool kept;
		public List<MonoBehaviour> components = new List<MonoBehaviour>();
		public GameObject(string name) { this.name = name; live.Add(this); }
		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			var c = new T();
			components.Add(c);
			return c;
		}
	}

	// The engine's part: Unity calls the components' messages by name.
	public static class Engine
	{
		static void Send(string message)
		{
			foreach (MonoBehaviour c in GameObject.live.SelectMany(g => g.components).ToList())
				c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
		}

		public static void Frame() { Send("FixedUpdate"); Send("Update"); }

		public static void LoadLevel()
		{
			GameObject.live.RemoveAll(g => !g.kept);
			Send("OnLevelWasLoaded");
		}
	}
}
