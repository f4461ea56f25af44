// Base of every test: a fresh "process" (the stand-in's world, the game's static state and a PlayerPrefs folder
// of its own) with the example's scenes and prefabs registered.
using System;
using System.IO;
using System.Reflection;
using SyvoNo.Triglav;
using SyvoNo.Triglav.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyvoNo.Triglav.Tests
{
	public abstract class GameTest : IDisposable
	{
		protected readonly string prefsDir;

		protected GameTest()
		{
			prefsDir = Path.Combine(Path.GetTempPath(), "triglav-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(prefsDir);
			Environment.SetEnvironmentVariable("TRIGLAV_PREFS_DIR", prefsDir);
			StandIn.Reset();
			ResetGameStatics();
			TriglavScenes.Register();
		}

		// The game's static fields as a new process has them: cleared, then set again by their initialisers.
		static void ResetGameStatics()
		{
			foreach (var type in typeof(Universe).Assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition) continue;
				foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				type.TypeInitializer?.Invoke(null, null);
			}
		}

		public void Dispose()
		{
			StandIn.Reset();
			Environment.SetEnvironmentVariable("TRIGLAV_PREFS_DIR", null);
			try { Directory.Delete(prefsDir, true); } catch (IOException) { }
		}
	}
}
