using System;
using System.IO;
using UnityEngine;
using Xunit;

// Engine state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from the example's scene, with what it prints caught.
public abstract class Scene : IDisposable {
	
	protected readonly StringWriter output = new StringWriter();
	
	protected Scene () {
		Engine.Reset();
		Console.SetOut(output);
		Engine.Load(Program.Build);
	}
	
	public void Dispose () {
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
	}
	
	protected static void Run (string line) => Program.Run(line);
	protected static T Get<T> (string name) where T : Component => GameObject.Find(name).GetComponent<T>();
}
