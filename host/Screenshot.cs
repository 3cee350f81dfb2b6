// The "show" command: prints what the screen holds, since nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

static class Screenshot
{
    /// <summary>
    /// An object counts as visible only if it is active in the hierarchy and has an enabled
    /// Renderer.
    /// </summary>
    static bool Visible(GameObject g)
    {
        Renderer r = g.GetComponent<Renderer>();
        return r != null && r.enabled && g.activeInHierarchy;
    }

    internal static void Print()
    {
        var scene = Engine.SceneObjects().ToList();
        Console.WriteLine("--- screen at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s ---");
        // Active objects whose names contain "Panel" or "popup", matched with case.
        Line("panels", scene.Where(g => g.activeInHierarchy && (g.name.Contains("Panel") || g.name.Contains("popup"))).Select(g => g.name));
        GameObject game = GameObject.Find("UI_Game");
        if (game != null)
            Line("in game", game.GetComponentsInChildren<Renderer>().Where(r => Visible(r.gameObject) && r.GetComponent<SpriteText>() == null).Select(r => r.name));
        Line("goal zone", scene.Where(g => (g.name.StartsWith("GoalZone") || g.name == "GoalTarget") && Visible(g)).Select(g => g.name));
        Line("labels", scene.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<SpriteText>())
            .Where(t => t != null && !string.IsNullOrEmpty(t.Text)).Select(t => t.name + "=\"" + t.Text + "\""));
        // Clips that are playing, with muted ones marked so that silent sounds still show.
        Line("sound", scene.SelectMany(g => g.GetComponents<AudioSource>()).Where(a => a.isPlaying && a.clip != null)
            .Select(a => a.clip.name + (a.mute ? " (muted)" : "")));
        Line("gui", GUI.LastControls);
    }

    static void Line(string title, IEnumerable<string> items)
    {
        var list = items.ToList();
        // A category with no items prints no line at all.
        if (list.Count > 0) Console.WriteLine(title + ": " + string.Join(", ", list));
    }
}
