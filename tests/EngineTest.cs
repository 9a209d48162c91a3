using UnityEngine;
using Xunit;

// The engine stand-in's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts every test on an empty scene at time 0, but for the objects it keeps.</summary>
public abstract class EngineTest
{
    protected EngineTest(params GameObject[] keep) { Host.Reset(keep); }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Frame();
    }

    protected static void Near(float expected, float actual, float tolerance = 0.01f) =>
        Assert.InRange(actual, expected - tolerance, expected + tolerance);

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, $"expected {expected}, got {actual}");

    protected static bool Logged(string text) => Debug.messages.Exists(m => m.Contains(text));

    /// <summary>Live objects of that name, as a scene view would list them.</summary>
    protected static GameObject[] Named(string name) =>
        System.Array.FindAll(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == name);

    /// <summary>Sets an inspector field, private ones included, as the editor would.</summary>
    protected static void Inspect(object component, string field, object value) =>
        component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
            .SetValue(component, value);

    protected static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
}
