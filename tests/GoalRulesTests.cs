using System;
using UnityEngine;
using Xunit;

/// <summary>Ground's goal, out and away decisions, run in this process on the engine stand-in.</summary>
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
        Assert.True(_ground.IsGoal(new Vector3(0, 1, -0.2f)));
        Assert.False(_ground.IsGoal(new Vector3(0, 1, -0.05f)));
        Assert.False(_ground.IsGoal(new Vector3(4, 1, -0.5f)));
        Assert.True(_ground.IsOut(new Vector3(4, 1, -0.5f)));
        Assert.False(_ground.IsGoal(new Vector3(0, 2.6f, -0.5f)));
        Assert.True(_ground.IsOut(new Vector3(0, 2.6f, -0.5f)));
        Assert.False(_ground.IsOut(new Vector3(0, 1, -0.5f)));
        _ground._always_win = true;
        Assert.False(_ground.IsGoal(new Vector3(0, 1, -0.2f)));
    }

    [Fact]
    public void AwayIsFarUpThePitchOrAtRestInFrontOfTheGoal()
    {
        Rigidbody body = _ball.GetComponent<Rigidbody>();
        _ball.transform.position = new Vector3(0, 0.1f, 2);
        body.velocity = new Vector3(0, 0, -10);
        Assert.False(_ground.IsAway(_ball));
        body.velocity = Vector3.zero;
        Assert.True(_ground.IsAway(_ball));
        _ball.transform.position = new Vector3(0, 0.1f, 6);
        body.velocity = new Vector3(0, 0, 10);
        Assert.True(_ground.IsAway(_ball));
    }
}
