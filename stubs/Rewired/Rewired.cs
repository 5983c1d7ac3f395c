// Stand-in for Rewired's input API: ReInput, Player, controllers, map enabler (see README).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }

    public class Controller
    {
        internal Controller(int id, ControllerType type, string name, Guid hardwareTypeGuid)
        {
            this.id = id;
            this.type = type;
            this.name = name;
            this.hardwareTypeGuid = hardwareTypeGuid;
        }

        public int id { get; }
        public ControllerType type { get; }
        public string name { get; }
        public Guid hardwareTypeGuid { get; }
        public bool isConnected { get; internal set; } = true;
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard() : base(0, ControllerType.Keyboard, "Keyboard", Guid.Empty) { }
    }

    public sealed class Joystick : Controller
    {
        readonly float[] motors = new float[2];
        readonly float[] motorTimes = new float[2];

        internal Joystick(int id, string name, Guid hardwareTypeGuid) : base(id, ControllerType.Joystick, name, hardwareTypeGuid) { }

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= motors.Length) return;
            motors[motorIndex] = Mathf.Clamp01(motorLevel);
            motorTimes[motorIndex] = duration > 0f ? duration : float.PositiveInfinity;
        }

        public float GetVibration(int motorIndex) => motorIndex >= 0 && motorIndex < motors.Length ? motors[motorIndex] : 0f;

        internal void Tick(float dt)
        {
            for (int i = 0; i < motors.Length; i++)
            {
                if (motors[i] <= 0f) continue;
                motorTimes[i] -= dt;
                if (motorTimes[i] <= 0f) motors[i] = 0f;
            }
        }
    }

    public class InputAction
    {
        internal InputAction(int id, string name) { this.id = id; this.name = name; }
        public int id { get; }
        public string name { get; }
    }

    public class ActionElementMap
    {
        internal ActionElementMap(int actionId, string elementIdentifierName) { this.actionId = actionId; this.elementIdentifierName = elementIdentifierName; }
        public int actionId { get; }
        public string elementIdentifierName { get; }
    }

    public class ControllerMapEnabler
    {
        public class RuleSet
        {
            public string name;
            public string tag;
            public bool enabled = true;
        }

        public List<RuleSet> ruleSets { get; } = new List<RuleSet>();
        public bool enabled { get; set; } = true;
        internal readonly List<RuleSet> applied = new List<RuleSet>();

        /// <summary>
        /// Only records the enabled rule sets in applied, which RewiredHost.AppliedRuleSets reads
        /// back. No controller map is turned on or off, whereas Rewired's Apply enables and
        /// disables the player's maps by these rule sets.
        /// </summary>
        public void Apply()
        {
            applied.Clear();
            if (!enabled) return;
            foreach (RuleSet r in ruleSets)
                if (r != null && r.enabled) applied.Add(r);
        }
    }

    public sealed class ControllerAssignmentChangedEventArgs : EventArgs
    {
        internal ControllerAssignmentChangedEventArgs(Player player, Controller controller, bool state)
        {
            this.player = player;
            this.controller = controller;
            this.state = state;
        }

        public Player player { get; }
        public Controller controller { get; }
        public bool state { get; }
    }

    public class Player
    {
        /// <summary>
        /// Input values come from RewiredHost.SetAxis rather than from devices: pending collects
        /// them, and each RewiredHost.BeforeUpdate moves current to previous and copies pending
        /// into current, so the Down and Up checks compare two frames.
        /// </summary>
        internal readonly Dictionary<string, float> pending = new Dictionary<string, float>();
        internal Dictionary<string, float> current = new Dictionary<string, float>();
        internal Dictionary<string, float> previous = new Dictionary<string, float>();

        internal Player(int id)
        {
            this.id = id;
            name = "Player" + id;
            controllers = new ControllerHelper(this);
        }

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; }

        static float Get(Dictionary<string, float> d, string action) => action != null && d.TryGetValue(action, out float v) ? v : 0f;

        public float GetAxis(string actionName) => Get(current, actionName);
        /// <summary>
        /// Returns the same value as GetAxis in this stub, whereas Rewired's raw value leaves out
        /// input behavior processing such as sensitivity.
        /// </summary>
        public float GetAxisRaw(string actionName) => Get(current, actionName);
        public bool GetButton(string actionName) => Get(current, actionName) > 0f;
        public bool GetButtonDown(string actionName) => Get(current, actionName) > 0f && Get(previous, actionName) <= 0f;
        public bool GetButtonUp(string actionName) => Get(current, actionName) <= 0f && Get(previous, actionName) > 0f;
        public bool GetNegativeButtonDown(string actionName) => Get(current, actionName) < 0f && Get(previous, actionName) >= 0f;

        public bool GetAnyButtonDown()
        {
            foreach (KeyValuePair<string, float> kv in current)
                if (kv.Value != 0f && Get(previous, kv.Key) == 0f) return true;
            return false;
        }

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            foreach (Joystick j in controllers.joysticks) j.SetVibration(motorIndex, motorLevel, duration);
        }

        public sealed class ControllerHelper
        {
            readonly Player owner;
            internal readonly List<Joystick> joysticks = new List<Joystick>();
            internal Controller lastActive;

            internal ControllerHelper(Player owner)
            {
                this.owner = owner;
                maps = new MapHelper();
            }

            public event Action<ControllerAssignmentChangedEventArgs> ControllerAddedEvent;
            public event Action<ControllerAssignmentChangedEventArgs> ControllerRemovedEvent;

            public bool hasKeyboard { get; set; }
            public bool hasMouse { get; set; }
            public int joystickCount => joysticks.Count;
            public IList<Joystick> Joysticks => joysticks.AsReadOnly();
            public Keyboard Keyboard => hasKeyboard ? ReInput.keyboard : null;
            public MapHelper maps { get; }

            public Controller GetLastActiveController() => lastActive;

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller is Keyboard) { hasKeyboard = true; return; }
                if (!(controller is Joystick j) || joysticks.Contains(j)) return;
                if (removeFromOtherPlayers)
                    foreach (Player p in ReInput.allPlayers)
                        if (p != owner) p.controllers.RemoveController(j);
                joysticks.Add(j);
                ControllerAddedEvent?.Invoke(new ControllerAssignmentChangedEventArgs(owner, j, true));
            }

            public bool RemoveController(Controller controller)
            {
                if (controller is Keyboard) { hasKeyboard = false; return true; }
                if (!(controller is Joystick j) || !joysticks.Remove(j)) return false;
                if (lastActive == j) lastActive = null;
                ControllerRemovedEvent?.Invoke(new ControllerAssignmentChangedEventArgs(owner, j, false));
                return true;
            }

            public sealed class MapHelper
            {
                public ControllerMapEnabler mapEnabler { get; } = new ControllerMapEnabler();

                /// <summary>
                /// Searches the shared RewiredHost bindings by controller type and hardware GUID,
                /// not the player's own maps. It ignores skipDisabledMaps, which Rewired uses to
                /// pass over disabled maps.
                /// </summary>
                public ActionElementMap GetFirstElementMapWithAction(Controller controller, int actionId, bool skipDisabledMaps)
                {
                    if (controller == null) return null;
                    foreach (RewiredHost.Binding b in RewiredHost.bindings)
                        if (b.actionId == actionId && b.type == controller.type && b.hardwareTypeGuid == controller.hardwareTypeGuid)
                            return new ActionElementMap(actionId, b.element);
                    return null;
                }
            }
        }
    }

    public static class ReInput
    {
        internal static Player[] allPlayers;
        internal static Keyboard keyboard;

        /// <summary>
        /// RewiredHost.Reset builds the players, keyboard and bindings on first use and rebuilds
        /// them on every Host reset. A Player or Keyboard kept from before a reset is then no
        /// longer the one GetPlayer or Keyboard returns.
        /// </summary>
        static ReInput()
        {
            Host.BeforeUpdate += RewiredHost.BeforeUpdate;
            Host.Resetting += RewiredHost.Reset;
            RewiredHost.Reset();
        }

        public static PlayerHelper players { get; } = new PlayerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();

        public sealed class PlayerHelper
        {
            public Player GetPlayer(int playerId) => playerId >= 0 && playerId < allPlayers.Length ? allPlayers[playerId] : null;
        }

        public sealed class MappingHelper
        {
            public InputAction GetAction(string actionName) => actionName != null && RewiredHost.actions.TryGetValue(actionName, out InputAction a) ? a : null;

            /// <summary>
            /// Builds a new rule set for any name, with its tag set to that name, whereas Rewired
            /// takes the rule set from the ones defined in its configuration.
            /// </summary>
            public ControllerMapEnabler.RuleSet GetControllerMapEnablerRuleSetInstance(string name) =>
                new ControllerMapEnabler.RuleSet { name = name, tag = name };
        }
    }

    // Stand-in only: the host's hands on the input devices (not part of Rewired).
    public static class RewiredHost
    {
        internal struct Binding { public ControllerType type; public Guid hardwareTypeGuid; public int actionId; public string element; }
        internal static readonly List<Binding> bindings = new List<Binding>();
        internal static readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
        static int nextJoystickId;

        public const int PlayerCount = 4;

        static Player P(int playerId)
        {
            Player p = ReInput.players.GetPlayer(playerId);
            if (p == null) throw new ArgumentOutOfRangeException(nameof(playerId));
            return p;
        }

        internal static InputAction Action(string name)
        {
            if (!actions.TryGetValue(name, out InputAction a)) actions[name] = a = new InputAction(actions.Count, name);
            return a;
        }

        public static void SetButton(int playerId, string action, bool down, Controller source = null) => SetAxis(playerId, action, down ? 1f : 0f, source);

        // A negative value works the action's negative button (GetNegativeButtonDown).
        public static void SetAxis(int playerId, string action, float value, Controller source = null)
        {
            Player p = P(playerId);
            Action(action);
            p.pending[action] = value;
            p.controllers.lastActive = source ?? (p.controllers.joystickCount > 0 ? p.controllers.joysticks[0] : (Controller)p.controllers.Keyboard);
        }

        public static Joystick PlugJoystick(int playerId, Guid hardwareTypeGuid, string name)
        {
            Player p = P(playerId);
            var j = new Joystick(nextJoystickId++, name, hardwareTypeGuid);
            p.controllers.AddController(j, false);
            return j;
        }

        public static void PullJoystick(Joystick joystick)
        {
            joystick.isConnected = false;
            foreach (Player p in ReInput.allPlayers) p.controllers.RemoveController(joystick);
        }

        public static void MapElement(ControllerType type, Guid hardwareTypeGuid, string action, string elementIdentifierName) =>
            bindings.Add(new Binding { type = type, hardwareTypeGuid = hardwareTypeGuid, actionId = Action(action).id, element = elementIdentifierName });

        public static IReadOnlyList<ControllerMapEnabler.RuleSet> AppliedRuleSets(int playerId) => P(playerId).controllers.maps.mapEnabler.applied.AsReadOnly();

        internal static void BeforeUpdate(float deltaTime)
        {
            foreach (Player p in ReInput.allPlayers)
            {
                p.previous = p.current;
                p.current = new Dictionary<string, float>(p.pending);
                foreach (Joystick j in p.controllers.joysticks) j.Tick(deltaTime);
            }
        }

        public static void Reset()
        {
            bindings.Clear();
            actions.Clear();
            nextJoystickId = 0;
            ReInput.keyboard = new Keyboard();
            ReInput.allPlayers = new Player[PlayerCount];
            for (int i = 0; i < PlayerCount; i++) ReInput.allPlayers[i] = new Player(i);
            ReInput.allPlayers[0].controllers.hasKeyboard = true;
        }
    }
}
