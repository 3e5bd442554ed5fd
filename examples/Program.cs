// The example host: it plays the engine's part for one saved graph. It builds the scene from a
// world file, hands the plug-in its references, and calls the runner once a frame.
//
// Usage: WorldHost <world.json> <graph.json> <frames> <seconds per frame>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Video;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes;
using WorldBuilder.Plugins;
using WorldBuilder.Signals;

var world = JsonConvert.DeserializeObject<World>(File.ReadAllText(args[0]));
var objects = new List<GameObject>();
foreach (var worldObject in world.Objects)
    objects.Add(worldObject.Build());
foreach (var worldSignal in world.Signals)
    worldSignal.Register();

var host = new Host(world.Signals);
host.Load(args[1]);
int frames = int.Parse(args[2], CultureInfo.InvariantCulture);
Time.deltaTime = float.Parse(args[3], CultureInfo.InvariantCulture);
for (int frame = 0; frame < frames; frame++)
    host.Frame();

foreach (var gameObject in objects)
    Console.WriteLine(World.Describe(gameObject));
foreach (var worldSignal in world.Signals)
    Console.WriteLine($"signal {worldSignal.Guid} {worldSignal.Type}: {worldSignal.Read()}");

/// <summary>
/// The program that loads the plug-in: it runs one graph at a time and, when sent to another
/// location, loads that graph for the frames that are left.
/// </summary>
class Host : IReferenceProvider, IHopper
{
    string m_GraphPath;
    LogicRunner m_Runner;
    List<WorldSignal> m_Signals;

    public Host(List<WorldSignal> signals)
    {
        m_Signals = signals;
    }

    public IHopper HopperReference => this;

    public void Load(string graphPath)
    {
        m_GraphPath = graphPath;
        var nodeFile = JsonConvert.DeserializeObject<NodeFile>(File.ReadAllText(graphPath));
        m_Runner = new LogicRunner(new NodeTree(this), nodeFile);
        m_Runner.SetRunTree(true);
    }

    /// <summary>
    /// The path is taken relative to the current graph file. The graph that is left behind keeps
    /// its event nodes on the old signals, so each signal is registered anew with its value.
    /// </summary>
    public void ChangeLocation(string locationPath)
    {
        Console.WriteLine($"change location: {locationPath}");
        foreach (var worldSignal in m_Signals)
            worldSignal.Register();
        Load(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(m_GraphPath)), locationPath));
    }

    /// <summary>
    /// As the engine does, an exception in a frame is logged and the next frame still runs.
    /// </summary>
    public void Frame()
    {
        try
        {
            m_Runner.Update();
        }
        catch (Exception exception)
        {
            Debug.LogError($"{exception.GetType().Name}: {exception.Message}");
        }
    }
}

/// <summary>
/// The example's own world file: scene objects with the components they carry, and signals.
/// </summary>
class World
{
    public List<WorldObject> Objects = new List<WorldObject>();
    public List<WorldSignal> Signals = new List<WorldSignal>();

    public static string Describe(GameObject gameObject)
    {
        var t = gameObject.transform;
        string line = $"{gameObject.name}: position {t.position} rotation {t.rotation} scale {t.localScale}";
        if (gameObject.GetComponent<VisibilityData>() is VisibilityData visibility)
            line += $" visible {visibility.IsVisible}";
        if (gameObject.GetComponent<Renderer>() is Renderer renderer)
            line += $" colour {renderer.materials[0].color}";
        if (gameObject.GetComponent<TextObjectData>() is TextObjectData text)
            line += $" text \"{text.Text}\"";
        if (gameObject.GetComponent<AudioSource>() is AudioSource audio)
            line += $" audio playing {audio.isPlaying} asset {gameObject.GetComponent<AudioData>().AssetGuid} time {audio.time}";
        if (gameObject.GetComponent<VideoPlayer>() is VideoPlayer video)
            line += $" video playing {video.isPlaying} asset {gameObject.GetComponent<VideoScreenData>().AssetGuid} time {video.time}";
        return line;
    }
}

class WorldObject
{
    public Guid Guid;
    public string Name;
    public Vector3 Position;
    public bool Visibility;
    public bool Renderer;
    public Guid? Audio;
    public Guid? Video;
    /// <summary>
    /// Null for no trigger zone, else whether something stands in it.
    /// </summary>
    public bool? TriggerZone;
    public string Text;

    public GameObject Build()
    {
        var gameObject = new GameObject(Name);
        gameObject.transform.position = Position;
        var identifier = gameObject.AddComponent<ObjectIdentifierData>();
        identifier.ObjectGuid = Guid;
        if (Visibility)
            gameObject.AddComponent<VisibilityData>();
        if (Renderer)
        {
            gameObject.AddComponent<Renderer>().materials = new[] { new Material() };
            gameObject.AddComponent<VisualObjectData>();
        }
        if (Audio is Guid audioAsset)
        {
            gameObject.AddComponent<AudioSource>();
            gameObject.AddComponent<AudioData>().SetAsset(audioAsset);
        }
        if (Video is Guid videoAsset)
        {
            gameObject.AddComponent<VideoPlayer>();
            gameObject.AddComponent<VideoScreenData>().SetAsset(videoAsset);
        }
        if (TriggerZone is bool occupied)
        {
            var zone = gameObject.AddComponent<TriggerZoneData>();
            if (occupied)
                zone.OnTriggerEnter(new GameObject("visitor").AddComponent<Collider>());
        }
        if (Text != null)
            gameObject.AddComponent<TextObjectData>().SetText(Text);
        ObjectManager.Instance.Register(identifier);
        return gameObject;
    }
}

class WorldSignal
{
    public Guid Guid;
    /// <summary>
    /// Bool, Int, Float, String or Object (its value is a scene object's Guid).
    /// </summary>
    public string Type;
    public JToken Value;

    /// <summary>
    /// Reads the value of the signal registered last.
    /// </summary>
    public Func<object> Read;

    /// <summary>
    /// Registers a new signal under the Guid, with the first value or, when registered before,
    /// the value it has reached.
    /// </summary>
    public void Register() => Read = Type switch
    {
        "Bool" => Register(new BoolSignal()),
        "Int" => Register(new IntSignal()),
        "Float" => Register(new FloatSignal()),
        "String" => Register(new StringSignal()),
        "Object" => Register(new ObjectSignal()),
        _ => throw new InvalidDataException($"unknown signal type {Type}"),
    };

    Func<object> Register<T>(Signal<T> signal)
    {
        signal.ChangeValue(Read == null ? Value.ToObject<T>() : (T)Read());
        SignalsManager.Instance.Register(Guid, signal);
        return () => signal.Value;
    }
}
