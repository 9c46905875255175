// Stand-in for the game and its script hook: runs the scripts in the working folder (the game folder),
// ticks them, and takes typed game events from standard input. See the README for the commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using MoreGore;

static class Program
{
    static List<string> waitLines;

    static void Main()
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        World.Log = effect =>
        {
            if (waitLines != null)
            {
                waitLines.Add(effect);
            }
            else
            {
                Console.WriteLine(effect);
            }
        };
        Directory.CreateDirectory("scripts");
        ScriptHost.Start(typeof(MoreGore.Main).Assembly);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            try
            {
                Run(words);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidOperationException || e is OverflowException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
    }

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "ped":
                Console.WriteLine("ped " + World.CreatePed(new Vector3(F(w[1]), F(w[2]), F(w[3]))).Handle);
                break;
            case "shoot":
                PedOf(w[1]).ShotBy(WeaponOf(w[2]), int.Parse(w[3]), F(w[4]));
                break;
            case "runover":
                PedOf(w[1]).HitByVehicle(F(w[2]), int.Parse(w[3]), F(w[4]));
                break;
            case "fall":
                PedOf(w[1]).Fall(F(w[2]), int.Parse(w[3]), F(w[4]));
                break;
            case "weapon":
                Game.Player.Character.Weapons.Select(WeaponOf(w[1]));
                break;
            case "cheat":
                Game.CheatEntered = string.Join(" ", w.Skip(1));
                break;
            case "key":
                ScriptHost.KeyUp((Keys)Enum.Parse(typeof(Keys), w[1], true));
                break;
            case "pad":
                Game.LastInputMethod = InputMethod.GamePad;
                Game.Pressed.Add((GTA.Control)Enum.Parse(typeof(Utils.ControllerKeybinds), w[1], true));
                Game.Released.Add((GTA.Control)Enum.Parse(typeof(Utils.ControllerKeybinds), w[2], true));
                break;
            case "press":
                Game.Pressed.Add((GTA.Control)Enum.Parse(typeof(GTA.Control), w[1], true));
                break;
            case "wait":
                Wait(F(w[1]));
                break;
            case "status":
                Status();
                break;
            default:
                Console.WriteLine("? unknown command " + w[0]);
                break;
        }
    }

    /// <summary>About 60 frames a second; what the scripts do meanwhile is printed once a line, repeats counted.</summary>
    static void Wait(float seconds)
    {
        waitLines = new List<string>();
        int decalsBefore = World.Decals.Count;
        var clock = Stopwatch.StartNew();
        do
        {
            ScriptHost.Tick();
            Thread.Sleep(16);
        }
        while (clock.Elapsed.TotalSeconds < seconds);
        foreach (var group in waitLines.GroupBy(l => l))
        {
            Console.WriteLine(group.Count() > 1 ? $"{group.Key} (x{group.Count()})" : group.Key);
        }
        waitLines = null;
        var decals = World.Decals.Skip(decalsBefore).ToList();
        if (decals.Count > 0)
        {
            Console.WriteLine($"{decals.Count} blood decals, type {decals[0].Type}, size {decals.Min(d => Math.Min(d.Width, d.Height)):0.00}-{decals.Max(d => Math.Max(d.Width, d.Height)):0.00}, "
                + $"colour {decals[0].Red:0.000} {decals[0].Green:0.000} {decals[0].Blue:0.000}, opacity {decals[0].Opacity:0.00}, timeout {decals[0].Timeout} s");
        }
    }

    static void Status()
    {
        foreach (Ped ped in World.Peds)
        {
            Console.WriteLine($"{ped}: health {ped.HealthFloat:0.###}/{ped.MaxHealth}{(ped.IsDead ? ", dead" : "")}{(ped.IsRagdoll ? ", ragdoll" : "")}, "
                + $"can writhe {ped.CanWrithe}, damage packs [{string.Join(", ", ped.DamagePacks)}]");
        }
        Ped player = Game.Player.Character;
        Prop medkit = World.Props.FirstOrDefault(p => p.IsAttachedTo(player));
        Console.WriteLine($"player: weapon {(Utils.WeaponHash)player.Weapons.Current.Hash}, recharge multiplier {Game.Player.RechargeMultiplier}, "
            + $"anim {player.Anim ?? "none"}, medkit {(medkit == null ? "none" : medkit + " in hand")}");
    }

    static float F(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static Ped PedOf(string text) => text == "player" ? Game.Player.Character : World.Peds.First(p => p.Handle == int.Parse(text));

    static GTA.WeaponHash WeaponOf(string text) => (GTA.WeaponHash)(uint)Enum.Parse(typeof(Utils.WeaponHash), text, true);
}
