using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts the engine stand-in afresh, with its saved data in a new temporary folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            EngineHost.EchoLog = false;
            EngineHost.Reset(DataDir);
        }

        public void Dispose()
        {
            EngineHost.Reset(DataDir);
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
