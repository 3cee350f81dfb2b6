/*
 * Checks Ground's goal, out and away decisions, World's overlay and crowd-sound choices, and
 * Ball's kick preview against simulated frames. The constructor builds a camera tagged MainCamera,
 * a stadium carrying Ground and a ball with a Rigidbody. xUnit makes a new instance for each test
 * and Dispose destroys these objects, so nothing carries over between tests. World's private
 * members are reached by reflection, and the ball moves only when Engine.RunFrame is called.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Ground's goal, out and away decisions, World's result overlays and crowd sounds, and the kick's
/// preview path, run in this process on the engine stand-in.</summary>
public class GoalRulesTests : IDisposable
{
    readonly GameObject _camera, _stadium, _ball;
    readonly Ground _ground;

    public GoalRulesTests()
    {
        _camera = new GameObject("Main Camera") { tag = "MainCamera" };
        _camera.AddComponent<Camera>();
        _stadium = new GameObject("Stadium");
        _ground = _stadium.AddComponent<Ground>();
        _ball = new GameObject("Football");
        _ball.AddComponent<Rigidbody>();
    }

    public void Dispose()
    {
        UnityEngine.Object.DestroyImmediate(_ball);
        UnityEngine.Object.DestroyImmediate(_stadium);
        UnityEngine.Object.DestroyImmediate(_camera);
    }

    [Fact]
    public void AGoalIsTheWholeBallOverTheLineInsideTheMouth()
    {
        // Both points are centred at height 1: at z -0.2 the ball counts as a goal, but at -0.05
        // it is not yet over the line.
        Assert.True(_ground.IsGoal(new Vector3(0, 1, -0.2f)));
        Assert.False(_ground.IsGoal(new Vector3(0, 1, -0.05f)));
        // A point 4 to the side or 2.6 high is outside the mouth, so it is out rather than a goal;
        // the centred point at that depth is not out.
        Assert.False(_ground.IsGoal(new Vector3(4, 1, -0.5f)));
        Assert.True(_ground.IsOut(new Vector3(4, 1, -0.5f)));
        Assert.False(_ground.IsGoal(new Vector3(0, 2.6f, -0.5f)));
        Assert.True(_ground.IsOut(new Vector3(0, 2.6f, -0.5f)));
        Assert.False(_ground.IsOut(new Vector3(0, 1, -0.5f)));
        // With _always_win set, the point that scored above no longer counts.
        _ground._always_win = true;
        Assert.False(_ground.IsGoal(new Vector3(0, 1, -0.2f)));
    }

    [Fact]
    public void AwayIsFarUpThePitchOrAtRestInFrontOfTheGoal()
    {
        Rigidbody body = _ball.GetComponent<Rigidbody>();
        // Near the goal at z 2, a ball still coming in at -10 is not away but one at rest is;
        // further up at z 6, a ball moving off at +10 is away.
        _ball.transform.position = new Vector3(0, 0.1f, 2);
        body.velocity = new Vector3(0, 0, -10);
        Assert.False(_ground.IsAway(_ball));
        body.velocity = Vector3.zero;
        Assert.True(_ground.IsAway(_ball));
        _ball.transform.position = new Vector3(0, 0.1f, 6);
        body.velocity = new Vector3(0, 0, 10);
        Assert.True(_ground.IsAway(_ball));
    }

    [Fact]
    public void EveryMissAndSaveOverlayAndCrowdSoundCanBeDrawn()
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
        World world = _camera.AddComponent<World>();
        _ball.AddComponent<Ball>();
        typeof(World).GetField("_football", flags).SetValue(world, _ball);
        AudioSource events = _camera.AddComponent<AudioSource>();
        typeof(World).GetField("_audio_crowd_events", flags).SetValue(world, events);
        AudioClip[] clips = (AudioClip[])typeof(World).GetField("_audio_clips", flags).GetValue(world);
        string[] sounds = { "miss1", "miss2", "close", "goal1", "goal2", "goal3" };
        // Slot 0 is left alone and the six clips fill slots 1 to 6; close is loaded, but the final
        // check requires it never to be heard.
        for (int i = 0; i < sounds.Length; i++) clips[i + 1] = (AudioClip)Resources.Load("audio/" + sounds[i]);
        var overlays = new List<GameObject>();
        foreach (string field in new[] { "_miss_overlays", "_save_overlays" })
        {
            GameObject[] array = (GameObject[])typeof(World).GetField(field, flags).GetValue(world);
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new GameObject(field + i);
                // Renderers start disabled, so one enabled at the end proves that overlay was
                // drawn at least once.
                array[i].AddComponent<MeshRenderer>().enabled = false;
                array[i].AddComponent<Animation>();
                overlays.Add(array[i]);
            }
        }

        var heard = new HashSet<string>();
        // Each of the 300 rounds draws a miss overlay, a save overlay, a goal sound and a miss
        // sound, and records the clip each sound call left on the crowd source.
        for (int draw = 0; draw < 300; draw++)
        {
            typeof(World).GetMethod("ShowMissOverlay", flags).Invoke(world, null);
            typeof(World).GetMethod("ShowSaveOverlay", flags).Invoke(world, null);
            foreach (string sound in new[] { "PlayGoal", "PlayMiss" })
            {
                typeof(World).GetMethod(sound, flags).Invoke(world, null);
                heard.Add(events.clip.name);
            }
        }
        foreach (GameObject overlay in overlays)
        {
            Assert.True(overlay.GetComponent<Renderer>().enabled, overlay.name);
            UnityEngine.Object.DestroyImmediate(overlay);
        }
        Assert.Equal(new[] { "goal1", "goal2", "goal3", "miss1", "miss2" }, new SortedSet<string>(heard));
    }

    [Fact]
    public void TheKickPreviewFollowsTheFlightAndSlowsAtABounce()
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
        _ball.transform.position = new Vector3(0, 0.11f, 11);
        Ball ball = _ball.AddComponent<Ball>();
        ball.Kick();
        Engine.RunFrame();
        TrajectorySimulation preview = _ball.GetComponent<TrajectorySimulation>();
        // The ball in flight passes where the preview ends, as high as the preview says.
        Vector3 end = preview.GetPositionAtGoal();
        // Runs at most 60 frames, stopping once the ball reaches the preview's end z; the height
        // there must match the preview to one decimal place.
        for (int frame = 0; frame < 60 && _ball.transform.position.z > end.z; frame++) Engine.RunFrame();
        Assert.Equal(end.y, _ball.transform.position.y, 1);

        GameObject wall = new GameObject("Wall");
        try
        {
            // A 10 by 10 wall at z 5 stands between the kick spot at z 11 and the goal.
            wall.transform.position = new Vector3(0, 1, 5);
            wall.transform.localScale = new Vector3(10, 10, 0.2f);
            wall.AddComponent<BoxCollider>().material.dynamicFriction = 0.5f;
            ball.Reset(new Vector3(0, 0, 11));
            Engine.RunFrame();
            ball.Kick();
            Engine.RunFrame();
            preview = _ball.GetComponent<TrajectorySimulation>();
            Assert.Equal("Wall", preview.hitObject.name);
            Vector3[] speeds = (Vector3[])typeof(TrajectorySimulation).GetField("segment_speed", flags).GetValue(preview);
            // The kick heads toward negative z, so the first segment moving toward positive z
            // comes after the bounce. It must be slower than the one before and, for this straight
            // kick, have no sideways speed.
            int bounce = Array.FindIndex(speeds, v => v.z > 0);
            Assert.True(speeds[bounce].magnitude < speeds[bounce - 1].magnitude);
            Assert.Equal(0f, speeds[bounce].x, 3);
        }
        finally
        {
            // Placed in finally so the wall is removed even when an assertion fails.
            UnityEngine.Object.DestroyImmediate(wall);
        }
    }
}
