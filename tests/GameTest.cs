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
			// A fresh GUID folder per test, so no test ever reads another's saved characters or
			// storage.
			prefsDir = Path.Combine(Path.GetTempPath(), "triglav-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(prefsDir);
			Environment.SetEnvironmentVariable("TRIGLAV_PREFS_DIR", prefsDir);
			StandIn.Reset();
			UnityEngine.Random.InitState(20261210);   // the same rolls every run
			ResetGameStatics();
			TriglavScenes.Register();
		}

		// The game's static fields as a new process has them: cleared, then set again by their initialisers.
		protected static void ResetGameStatics()
		{
			foreach (var type in typeof(Universe).Assembly.GetTypes())
			{
				// An open generic type has no static fields of its own, and SetValue on one
				// throws.
				if (type.IsGenericTypeDefinition) continue;
				foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				if (type.TypeInitializer != null) RunTypeInitializer(type);
			}
		}

		// The runtime runs a type initializer once (reflection's Invoke no longer runs it again): call it from IL.
		static void RunTypeInitializer(Type type)
		{
			// skipVisibility and the type's module let the dynamic method call a private static
			// constructor.
			var dm = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
			var il = dm.GetILGenerator();
			il.Emit(System.Reflection.Emit.OpCodes.Call, type.TypeInitializer);
			il.Emit(System.Reflection.Emit.OpCodes.Ret);
			((Action)dm.CreateDelegate(typeof(Action)))();
		}

		public void Dispose()
		{
			StandIn.Reset();
			Environment.SetEnvironmentVariable("TRIGLAV_PREFS_DIR", null);
			// A file still held open leaves the folder behind instead of failing the test.
			try { Directory.Delete(prefsDir, true); } catch (IOException) { }
		}
	}
}
