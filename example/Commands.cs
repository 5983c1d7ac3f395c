// The host's part: typed commands, one a line, read until end of input.
using System;
using System.Globalization;
using System.IO;
using Cinemachine;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// Reads a command script one line at a time and drives the game host from it: input actions,
    /// key presses, clicks, driving, waiting and text or scene dumps.
    /// </summary>
    public static class Commands
    {
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            // Application.Quit (the quit popup's Yes) ends the player, as end of input does.
            while (!Host.QuitRequested && (line = input.ReadLine()) != null)
            {
                // A null separator splits on any whitespace, and RemoveEmptyEntries makes a blank
                // line yield zero words.
                var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Blank lines and lines whose first word starts with '#' are skipped without being
                // echoed.
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }
                // Each command is echoed before it runs, so output reads as a transcript.
                output.WriteLine("> " + line.Trim());
                try
                {
                    Execute(words, output);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    output.WriteLine("Bad command: " + line.Trim() + " (" + e.Message + ")");
                }
            }
        }

        static void Execute(string[] w, TextWriter output)
        {
            switch (w[0])
            {
                // "press Submit 1" sets the action to 1 for one step, then to 0 for one step, so
                // the game sees both the press and the release.
                case "press":
                    Act(w[1], 1f, Player(w, 2));
                    Host.Step();
                    Act(w[1], 0f, Player(w, 2));
                    Host.Step();
                    break;
                // The value is optional but the player is always the fourth word: "hold Steering
                // -0.5 1". The value stays set until "release".
                case "hold":
                    Act(w[1], w.Length > 2 ? Number(w[2]) : 1f, Player(w, 3));
                    break;
                case "release":
                    Act(w[1], 0f, Player(w, 2));
                    break;
                case "key":
                    // Parsing ignores case, so "key escape" matches KeyCode.Escape.
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                    Host.PressKey(key);
                    Host.Step();
                    Host.ReleaseKey(key);
                    Host.Step();
                    break;
                case "click":
                    // GameObject.Find only returns active objects; isActiveAndEnabled also rejects
                    // a disabled Button component.
                    var button = GameObject.Find(w[1])?.GetComponent<Button>();
                    if (button == null || !button.isActiveAndEnabled)
                    {
                        output.WriteLine("No active button " + w[1]);
                        break;
                    }
                    // The click goes straight to the button's handler with a left-button pointer
                    // event, without any raycast, and one step follows so its effects run.
                    ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }, ExecuteEvents.pointerClickHandler);
                    Host.Step();
                    break;
                case "drive":
                    Driving.Drive(Number(w[1]), Player(w, 2));
                    break;
                case "wait":
                    Host.Run(Number(w[1]));
                    break;
                case "show":
                    Show(w[1], output);
                    break;
                case "look":
                    Look(w[1], output);
                    break;
                default:
                    // Words not matched above go to RaceStart, which returns false when it doesn't
                    // know them either.
                    if (!RaceStart.Execute(w, output))
                    {
                        output.WriteLine("Unknown command: " + w[0]);
                    }
                    break;
            }
        }

        // A Rewired action of that player; Submit/Cancel/Horizontal/Vertical are also the engine's
        // buttons and axes of that name, which the UI input module reads.
        static void Act(string action, float value, int player)
        {
            // The Rewired value is always set; only the four UI names are mirrored.
            RewiredHost.SetAxis(player, action, value);
            if (action == "Submit" || action == "Cancel" || action == "Horizontal" || action == "Vertical")
            {
                Host.SetAxis(action, value);
                // The engine button counts as down for any non-zero value, so -1 on Horizontal
                // sets both the axis and the button.
                Host.SetButton(action, value != 0f);
            }
        }

        // The active texts under the active object of that name, in hierarchy order.
        public static void Show(string name, TextWriter output)
        {
            var root = GameObject.Find(name);
            if (root == null)
            {
                output.WriteLine("No active object " + name);
                return;
            }
            // Without includeInactive, inactive children are left out, and disabled Text
            // components are dropped by the check below.
            foreach (var graphic in root.GetComponentsInChildren<MaskableGraphic>())
            {
                // Only UnityEngine.UI.Text and TextMeshPro text give a string; other graphics give
                // null and are skipped.
                string text = graphic is Text t ? t.text : graphic is TMP_Text tmp ? tmp.text : null;
                if (!string.IsNullOrEmpty(text) && graphic.enabled)
                {
                    output.WriteLine(text);
                }
            }
        }

        // What the screen shows of the active object of that name besides texts: where it stands,
        // and its lights, particles, materials, virtual cameras, effects, graphics and buttons.
        public static void Look(string name, TextWriter output)
        {
            var root = GameObject.Find(name);
            if (root == null)
            {
                output.WriteLine("No active object " + name);
                return;
            }
            // Reports world position and Euler angles in degrees.
            output.WriteLine(name + " at " + root.transform.position + ", turned " + root.transform.eulerAngles);
            foreach (var c in root.GetComponentsInChildren<Component>())
            {
                // The first matching type wins, so the order of these tests decides what is
                // printed; components matching none of them print nothing.
                string state = c is Light light ? (light.enabled ? "on " : "off ") + light.color
                    : c is ParticleSystem ps ? (ps.isPlaying ? "playing, " : "stopped, ") + Particles(ps)
                    : c is Renderer r ? (r.enabled ? "" : "hidden, ") + r.sharedMaterial?.name + (r.sharedMaterial != null && r.sharedMaterial.HasProperty("_Color") ? " " + r.sharedMaterial.color : "")
                    : c is CinemachineVirtualCamera cam ? (cam.enabled ? "on" : "off") + ", priority " + cam.Priority + (cam.m_LookAt ? ", looks at " + cam.m_LookAt.name : "")
                    : c is UnityEngine.VFX.VisualEffect vfx ? "play rate " + vfx.playRate
                    : c is Graphic g ? g.color + ", scale " + g.transform.localScale
                    : c is Selectable s ? (s.interactable ? "" : "greyed, ") + (EventSystem.current.currentSelectedGameObject == s.gameObject ? "selected" : "not selected")
                    : null;
                if (state != null)
                {
                    output.WriteLine("  " + c.name + " " + c.GetType().Name + ": " + state);
                }
            }
        }

        /// <summary>
        /// Copies the live particles into an array of particleCount and averages their positions;
        /// two particles at (0,0,0) and (2,0,0) give a mean of (1,0,0), and with zero particles no
        /// mean is printed, so nothing is divided by zero.
        /// </summary>
        static string Particles(ParticleSystem ps)
        {
            var all = new ParticleSystem.Particle[ps.particleCount];
            ps.GetParticles(all);
            var sum = Vector3.zero;
            foreach (var p in all)
            {
                sum += p.position;
            }
            return all.Length + " particles" + (all.Length > 0 ? ", their mean at " + sum / all.Length : "");
        }

        static int Player(string[] w, int index)
        {
            // A missing player word means player 0; parsing uses the invariant culture, so the
            // number is read the same way on every machine.
            return w.Length > index ? int.Parse(w[index], CultureInfo.InvariantCulture) : 0;
        }

        static float Number(string word)
        {
            // The invariant culture reads "0.5" with a dot whatever the machine's locale; a bad
            // word throws FormatException, which Run reports.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }
    }
}
