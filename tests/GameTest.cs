/*
 * Base class for every test. Each instance gets a new temporary folder as the current directory, a
 * reset world, and cleared static state in the scripts, and Dispose undoes all of it. Tests drive
 * the scripts through Load, Edit, Reload and Tick, in that order, so settings edits land before
 * the tick that reads them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using GTA;
using GTA.Math;
using MoreGore;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MoreGore.Tests
{
    /// <summary>
    /// Runs the scripts as the host does, in a fresh game folder and a fresh world, with the
    /// scripts' statics reset.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// This path is relative, so it resolves inside each test's own game folder.
        /// </summary>
        protected const string SettingsFile = "scripts/More Gore Settings.xml";
        protected const int Spine = 11816;
        protected const int Head = 31086;
        static readonly string startFolder = Directory.GetCurrentDirectory();
        /// <summary>
        /// A new GUID for each instance keeps tests from seeing each other's files.
        /// </summary>
        readonly string gameFolder = Path.Combine(Path.GetTempPath(), "moregore-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Collects every World.Log line so Dispose can check them.
        /// </summary>
        protected readonly List<string> effects = new List<string>();

        protected GameTest()
        {
            Directory.CreateDirectory(Path.Combine(gameFolder, "scripts"));
            Directory.SetCurrentDirectory(gameFolder);
            World.Reset();
            World.Log = effects.Add;
            Game.CheatEntered = null;
            Game.Pressed.Clear();
            Game.Released.Clear();
            Game.LastInputMethod = InputMethod.MouseAndKeyboard;
            // These statics outlive a test instance, so they must be emptied here or one test's
            // wounds and loaded flag would leak into the next.
            Main.settingsLoaded = false;
            Main.pedsToRemove.Clear();
            Main.pedsWithWoundedBones.Clear();
            Main.pedWoundBleedRateTimers.Clear();
            Main.pedWoundBleedRates.Clear();
            Utils.weaponBleed.Clear();
            PlayerHealing.medkit = null;
        }

        protected static Ped Player => Game.Player.Character;

        protected static IList<string> Notifications => GTA.UI.Notification.Shown;

        protected static void Start() => ScriptHost.Start(typeof(Main).Assembly);

        /// <summary>Starts the scripts, edits the written settings ("Section.Attribute=Value") and loads them.</summary>
        protected static void Load(params string[] edits)
        {
            // Start writes a default file when none exists. The edits must come before the first
            // tick, because that tick loads the settings.
            Start();
            Edit(edits);
            Tick();
            Assert.True(Main.settingsLoaded);
        }

        protected static void Edit(params string[] edits)
        {
            var document = new XmlDocument();
            document.Load(SettingsFile);
            foreach (string edit in edits)
            {
                // Splits "Section.Attribute=Value" into section, attribute and value.
                string[] parts = edit.Split('.', '=');
                document.SelectSingleNode("//Options/" + parts[0]).Attributes[parts[1]].Value = parts[2];
            }
            document.Save(SettingsFile);
        }

        protected static void Reload(params string[] edits)
        {
            Edit(edits);
            // Clearing the flag makes the next tick read the file again.
            Main.settingsLoaded = false;
            Tick();
        }

        protected static void Tick(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                ScriptHost.Tick();
                // The 1 ms sleep lets time pass between ticks for timers that depend on elapsed
                // time.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Runs for wall-clock time, not a fixed number of frames, so the tick count varies from
        /// run to run.
        /// </summary>
        protected static void RunFor(double seconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                ScriptHost.Tick();
                Thread.Sleep(16);
            }
        }

        protected static Ped AddPed(float x = 5f) => World.CreatePed(new Vector3(x, 0f, 0f));

        /// <summary>
        /// Casts the mod's enum to the game's enum by its underlying value.
        /// </summary>
        protected static GTA.WeaponHash Weapon(Utils.WeaponHash weapon) => (GTA.WeaponHash)weapon;

        protected static bool HasWound(Ped ped, int bone) => Main.pedWoundBleedRates.ContainsKey(Tuple.Create(ped, bone));

        protected static double Rate(Ped ped, int bone) => Main.pedWoundBleedRates[Tuple.Create(ped, bone)];

        /// <summary>
        /// A ped counts as bleeding while any of its bone timers remain.
        /// </summary>
        protected static bool IsBleeding(Ped ped) => Main.pedWoundBleedRateTimers.Keys.Any(k => k.Item1 == ped);

        public void Dispose()
        {
            World.Log = null;
            Directory.SetCurrentDirectory(startFolder);
            // The folder is deleted before the check below, so a failing check still leaves no
            // files behind.
            Directory.Delete(gameFolder, true);
            Assert.DoesNotContain(effects, e => e.StartsWith("script "));
        }
    }
}
