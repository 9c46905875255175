// Stand-in for the script hook and the game: scripts, the hook's script loop, game input and the player.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyUp;

        internal bool Aborted;

        /// <summary>All scripts run one after another on one thread, so there is nothing to yield to.</summary>
        public static void Yield()
        {
        }

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);

        internal void RaiseKeyUp(KeyEventArgs e) => KeyUp?.Invoke(this, e);
    }

    /// <summary>The script hook's part: creates the scripts of an assembly and passes them ticks and keys.</summary>
    public static class ScriptHost
    {
        public static readonly List<Script> Scripts = new List<Script>();

        /// <summary>Creates each Script subclass of the assembly, in the order of their names.</summary>
        public static void Start(Assembly scripts)
        {
            Scripts.Clear();
            foreach (Type type in scripts.GetTypes().Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract).OrderBy(t => t.Name))
            {
                try
                {
                    Scripts.Add((Script)Activator.CreateInstance(type));
                }
                catch (TargetInvocationException e)
                {
                    World.Report($"script {type.Name} failed to start: {e.InnerException}");
                }
            }
        }

        /// <summary>One game frame: every running script's Tick, then this frame's input and hits end.</summary>
        public static void Tick()
        {
            Raise(s => s.RaiseTick());
            Game.ClearInput();
            World.EndTick();
        }

        public static void KeyUp(Keys key)
        {
            Raise(s => s.RaiseKeyUp(new KeyEventArgs(key)));
        }

        /// <summary>A script that throws is aborted, as the script hook does, and gets no more events.</summary>
        static void Raise(Action<Script> raise)
        {
            foreach (Script script in Scripts.Where(s => !s.Aborted))
            {
                try
                {
                    raise(script);
                }
                catch (Exception e)
                {
                    script.Aborted = true;
                    World.Report($"script {script.GetType().Name} aborted: {e}");
                }
            }
        }
    }

    public sealed class Player
    {
        public Player(Ped character)
        {
            Character = character;
        }

        public Ped Character { get; }

        public bool CanControlCharacter { get; set; } = true;

        public float RechargeMultiplier { get; internal set; } = 1f;
    }

    /// <summary>The game's input holds for one frame: the host or a test sets it, and it is cleared after the frame.</summary>
    public static class Game
    {
        public static readonly HashSet<Control> Pressed = new HashSet<Control>();
        public static readonly HashSet<Control> Released = new HashSet<Control>();

        public static Player Player => World.Player;

        public static string CheatEntered { get; set; }

        public static InputMethod LastInputMethod { get; set; }

        public static bool WasCheatStringJustEntered(string cheat) => string.Equals(CheatEntered, cheat, StringComparison.OrdinalIgnoreCase);

        public static bool IsControlPressed(Control control) => Pressed.Contains(control);

        public static bool IsControlJustReleased(Control control) => Released.Contains(control);

        internal static void ClearInput()
        {
            CheatEntered = null;
            LastInputMethod = InputMethod.MouseAndKeyboard;
            Pressed.Clear();
            Released.Clear();
        }
    }
}
