// Test host: each test loads the plug-in and a world as the example does, and unloads both after.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MultiCraft.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiCraft.Tests
{
    public abstract class PluginTest : IDisposable
    {
        protected readonly MultiCraftPlugin Plugin;
        protected World World;

        /// <summary>Loads the plug-in, then (unless a test loads other plug-ins first) the world.</summary>
        protected PluginTest(bool createWorld = true)
        {
            // The plug-in's state is static, as in one game session: start each test from a fresh one.
            ResetStatics(typeof(Multicraft));
            ResetStatics(typeof(MultiCraftPlugin));
            ZInput.SetGamepadActive(false);
            Plugin = Loader.Load<MultiCraftPlugin>();
            if (createWorld) World = World.Create();
        }

        public void Dispose()
        {
            Loader.UnloadAll();
            Host.Clear();
        }

        private static readonly Dictionary<FieldInfo, object> firstValues = new Dictionary<FieldInfo, object>();

        /// <summary>Puts every static field back to the value it had when the first test began.</summary>
        private static void ResetStatics(Type type)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
            {
                if (!firstValues.ContainsKey(f)) firstValues[f] = f.GetValue(null);
                object value = firstValues[f];
                f.SetValue(null, value is IList list && !list.IsFixedSize ? Activator.CreateInstance(list.GetType()) : value);
            }
        }

        /// <summary>Runs the first frames (the player's Start builds the strip), then opens the window in the craft tab.</summary>
        protected void OpenCraftTab()
        {
            Host.Frames(10);
            World.Gui.Show(null, 1);
            Host.Frames(2);
        }

        protected string Amount { get { return World.Label("multicraft_amt_min"); } }
        protected string Maximum { get { return World.Label("multicraft_amt_max"); } }
    }
}
