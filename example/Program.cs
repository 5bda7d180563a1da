// The example start: loads the plug-in as the mod loader does, makes a small world, opens the
// craft tab, chooses 3 with the + button, presses craft and runs frames until the batch ends.
using System;
using UnityEngine;

namespace MultiCraft.Example
{
    public static class Program
    {
        public static void Main()
        {
            Loader.Load<MultiCraftPlugin>();
            // Two of the plug-in's settings, as a player would set them in its config file.
            MultiCraftPlugin.ShowMaxCraftable.Value = true;
            MultiCraftPlugin.ShowIconRequirement.Value = true;
            World world = World.Create();
            world.AddRecipe("Club", false, ("Wood", 5));
            world.Give("Wood", 20);
            Host.Frames(10);

            world.Gui.Show(null, 1);
            Host.Frames(2);
            Console.WriteLine($"Inventory before: {world.Inventory()}");
            Console.WriteLine($"Recipe: {world.Gui.m_recipeName.text}, amount {world.Label("multicraft_amt_min")}, maximum {world.Label("multicraft_amt_max")}");

            world.Click("multicraft_plus");
            world.Click("multicraft_plus");
            Host.Frame();
            Console.WriteLine($"After + twice: amount {world.Label("multicraft_amt_min")}, wood needed/held {world.Label("res_amount")}");

            world.ClickCraft();
            Host.Frame();
            Console.WriteLine($"Crafting: STOP shown {world.Shown("multicraft_stop")}, + shown {world.Shown("multicraft_plus")}");
            int frames = world.RunUntilBatchEnds();
            Console.WriteLine($"Batch ended after {frames} frames: amount {world.Label("multicraft_amt_min")}, maximum {world.Label("multicraft_amt_max")}");
            Console.WriteLine($"Note: {world.Label("multicraft_note")?.Replace("\n", " ")}");
            Console.WriteLine($"Inventory after: {world.Inventory()}");
            Console.WriteLine($"Centre messages: {string.Join(" | ", world.Messages).Replace("\n", " ")}");

            Loader.UnloadAll();
        }
    }
}
