using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

// The engine, DOTween and the singletons are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an emptied scene and reads what the player would hear and see.
/// </summary>
public abstract class SceneTest : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();

    protected SceneTest()
    {
        Console.SetOut(output);
        Engine.Clear();
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    // What was printed since the last call.
    protected string Heard()
    {
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    protected static dynamic Play(string game)
    {
        MonoBehaviour behaviour = Scenes.Build(game);
        Engine.Step(3);
        return behaviour;
    }

    protected static IEnumerable<GameObject> Shown(string name)
    {
        return Host.Tree().Select(x => x.obj).Where(x => x.name == name);
    }

    protected static GameObject Find(string name)
    {
        return Shown(name).First();
    }

    protected static ObjectSequence Sequence(string name)
    {
        return Find(name).GetComponent<ObjectSequence>();
    }

    protected static int Lives()
    {
        return Shown("Life").Count();
    }

    protected static void Click(string name, float seconds = 3)
    {
        Click(Find(name), seconds);
    }

    protected static void Click(GameObject target, float seconds = 0.1f)
    {
        Host.Click(target);
        Engine.Step(seconds);
    }
}
