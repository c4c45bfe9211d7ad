using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh start of the game for each test, with the example's registrations and its own PlayerPrefs folder.</summary>
    public abstract class GameTest : IDisposable
    {
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Registry.RegisterAll();
            EngineHost.Reset();
            EngineHost.DataPath = m_Data;
        }

        public virtual void Dispose()
        {
            Assert.Empty(EngineHost.Errors);
            EngineHost.Reset();
            if (Directory.Exists(m_Data)) Directory.Delete(m_Data, true);
        }

        protected static GameObject Find(string path) => EngineHost.Find(path) ?? throw new Exception("no object " + path);
    }
}
