using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine, the game's statics as they were at start, and its own data folder.
public abstract class GameTest : IDisposable
{
	static readonly List<(FieldInfo field, object value)> initial = snapshot();

	protected readonly string data_path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", data_path);
		Engine.Reset();
		foreach((FieldInfo field, object value) in initial) field.SetValue(null, copy(value));
		UnityEngine.Random.InitState(1);
	}

	static List<(FieldInfo, object)> snapshot()
	{
		List<(FieldInfo, object)> list = new List<(FieldInfo, object)>();
		foreach(Type type in typeof(cs_main).Assembly.GetTypes())
		{
			if(type.IsGenericTypeDefinition) continue;
			foreach(FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if(!f.IsLiteral && !f.IsInitOnly) list.Add((f, copy(f.GetValue(null))));
			}
		}
		return list;
	}

	// Arrays, lists and the game's own data objects are copied, so no test sees another's changes.
	static object copy(object value)
	{
		if(value is Array array)
		{
			Array made = (Array)array.Clone();
			for(int i = 0; i < made.Length; i++) made.SetValue(copy(made.GetValue(i)), i);
			return made;
		}
		if(value is IList list && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), list);
		if(value != null && value.GetType().Assembly == typeof(cs_main).Assembly && !(value is UnityEngine.Object)) return Activator.CreateInstance(value.GetType());
		return value;
	}

	public void Dispose()
	{
		Engine.Reset();
		if(Directory.Exists(data_path)) Directory.Delete(data_path, true);
	}

	protected static int seconds(float s) { return (int)Math.Round(s / Engine.frame_time); }
}
