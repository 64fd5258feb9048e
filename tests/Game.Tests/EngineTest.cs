using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh engine for each test: nothing live, time at zero, an empty phone storage.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string StorageFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Engine.Reset();
            Engine.DataPath = AppContext.BaseDirectory;
            Application.persistentDataPath = StorageFolder;
            PlayerPrefs.Reload();
        }

        /// <summary>Runs frames at 30 a second for the given time.</summary>
        protected static void Run(float seconds)
        {
            for (float t = 0f; t < seconds; t += 1f / 30f) Engine.Step(1f / 30f);
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(StorageFolder)) Directory.Delete(StorageFolder, true);
        }
    }
}
