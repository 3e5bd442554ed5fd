/*
 * Test harness for node graphs. It builds a NodeFile in memory, round-trips it through JSON, loads
 * it into a NodeTree run by a LogicRunner, and steps frames by hand. Add creates entries with
 * fresh connector Guids. Wire links two connectors by writing each one's Guid into the other. The
 * literal helpers store values in the file's tables under the output's Guid. All Add and Wire
 * calls must come before Load, because Load works from a copy. Frames, Output and Node need Load
 * first. Console output is captured so tests can read log lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Plugins;
using Xunit;

// The engine's frame time, the object manager and the signals are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WorldBuilder.Nodes.Tests
{
    /// <summary>
    /// Builds a saved graph entry by entry, loads it through LogicRunner as the host does, and
    /// runs its frames. It also plays the loading program: its hopper records where it was sent.
    /// </summary>
    public class Graph : IReferenceProvider, IHopper
    {
        /// <summary>
        /// Reads the node descriptions out of a private field of a new NodeFactory, so classes can
        /// be looked up by display name. The field name string must match the factory's field
        /// exactly.
        /// </summary>
        static readonly List<NodeFactory.NodeDescription> s_Descriptions = (List<NodeFactory.NodeDescription>)typeof(NodeFactory)
            .GetField("m_NodeDescriptons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(new NodeFactory());

        public readonly NodeFile File = new NodeFile();
        /// <summary>
        /// Takes both standard output and standard error, so Debug.Log and Debug.LogError lines mix
        /// in the order they happen.
        /// </summary>
        public readonly StringWriter Log = new StringWriter();
        /// <summary>
        /// Every path given to ChangeLocation, in call order.
        /// </summary>
        public readonly List<string> Locations = new List<string>();
        public NodeTree Tree;
        public LogicRunner Runner;

        /// <summary>
        /// The graph is its own hopper, so location changes made by nodes are recorded in
        /// Locations.
        /// </summary>
        public IHopper HopperReference => this;
        public void ChangeLocation(string locationPath) => Locations.Add(locationPath);

        public Graph()
        {
            // Console redirection is process-wide, so logs from any source go to the most recently
            // constructed Graph.
            Console.SetOut(Log);
            Console.SetError(Log);
        }

        public static IEnumerable<string> ClassNames => s_Descriptions.Select(d => d.name);

        public NodeFileEntry Add(string className, int inputs, int outputs, string extraData = null, NodeBase.VarMode varMode = NodeBase.VarMode.notAVariable)
        {
            // First throws if no description has this name, so a misspelled class fails here,
            // before Load.
            var entry = new NodeFileEntry
            {
                ClassGuid = s_Descriptions.First(d => d.name == className).classGuid,
                Identity = Guid.NewGuid(),
                Title = className,
                VarMode = varMode,
            };
            // Connectors start with fresh Guids and no link. Their count must match what the node
            // class expects, or its load can fail.
            for (int i = 0; i < inputs; i++)
                entry.Inputs.Add(new NodeFileConnector { Identity = Guid.NewGuid() });
            for (int i = 0; i < outputs; i++)
                entry.Outputs.Add(new NodeFileConnector { Identity = Guid.NewGuid() });
            if (extraData != null)
            {
                entry.ExtraDataStringId = Guid.NewGuid();
                File.StringList[entry.ExtraDataStringId] = extraData;
            }
            File.Entries.Add(entry);
            return entry;
        }

        public void Wire(NodeFileEntry from, int output, NodeFileEntry to, int input)
        {
            // Both ends point at each other. Rewiring a connector overwrites its link but leaves
            // the old partner's link as it was.
            from.Outputs[output].ConnectionGuid = to.Inputs[input].Identity;
            to.Inputs[input].ConnectionGuid = from.Outputs[output].Identity;
        }

        /// <summary>
        /// An Update node whose flow goes to the entry's flow input.
        /// </summary>
        public NodeFileEntry Update(NodeFileEntry first, int flowInput = 0)
        {
            var update = Add("Update", 0, 2);
            Wire(update, 0, first, flowInput);
            return update;
        }

        /// <summary>
        /// A literal node whose value the file keeps in the table under its output's Guid.
        /// </summary>
        public NodeFileEntry Literal<T>(string className, Dictionary<Guid, T> table, T value)
        {
            // Literal nodes have a single output, and the node reads its value from the table
            // entry under that output's Guid.
            var entry = Add(className, 0, 1, varMode: NodeBase.VarMode.literal);
            table[entry.Outputs[0].Identity] = value;
            return entry;
        }

        public NodeFileEntry Float(float value) => Literal("Literal Float", File.FloatList, value);
        public NodeFileEntry Vector2(Vector2 value) => Literal("Literal Vector2", File.Vector2List, value);
        public NodeFileEntry Vector3(Vector3 value) => Literal("Literal Vector3", File.Vector3List, value);
        public NodeFileEntry Vector4(Vector4 value) => Literal("Literal Vector4", File.Vector4List, value);
        /// <summary>
        /// Colours share the Vector4 table, stored through the Color to Vector4 conversion.
        /// </summary>
        public NodeFileEntry Color(Color value) => Literal("Literal Color", File.Vector4List, (Vector4)value);
        public NodeFileEntry Number(int value) => Literal("Literal Number", File.IntList, value);
        public NodeFileEntry Bool(bool value) => Literal("Literal Boolean", File.BoolList, value);
        public NodeFileEntry Text(string value) => Literal("Literal Text", File.StringList, value);

        /// <summary>
        /// A Scene Object node for the object, a getter unless told otherwise.
        /// </summary>
        public NodeFileEntry SceneObject(GameObject gameObject, NodeBase.VarMode varMode = NodeBase.VarMode.getter)
        {
            var entry = Add("Scene Object", 8, 8, varMode: varMode);
            // The Scene Object node finds its object by the Guid saved under output 1, not output
            // 0.
            File.GameObjectReferenceList[entry.Outputs[1].Identity] = gameObject.GetComponent<ObjectIdentifierData>().ObjectGuid;
            return entry;
        }

        /// <summary>
        /// A scene object known to ObjectManager.
        /// </summary>
        public static GameObject NewObject(string name)
        {
            var gameObject = new GameObject(name);
            var identifier = gameObject.AddComponent<ObjectIdentifierData>();
            identifier.ObjectGuid = Guid.NewGuid();
            // ObjectManager.Instance is shared by the process, so objects registered here stay
            // known to later tests.
            ObjectManager.Instance.Register(identifier);
            return gameObject;
        }

        /// <summary>
        /// Saves the file as JSON, reads it back and runs it, as the host does.
        /// </summary>
        public Graph Load()
        {
            // Only what survives serialization reaches the runner, and edits to File after this
            // call do not change the loaded tree.
            var file = JsonConvert.DeserializeObject<NodeFile>(JsonConvert.SerializeObject(File));
            Tree = new NodeTree(this);
            Runner = new LogicRunner(Tree, file);
            // Without this, Runner.Update runs no flow; RunnerTests turns it off to check that.
            Runner.SetRunTree(true);
            return this;
        }

        public Graph Frames(int count, float seconds = 0.25f)
        {
            // Time.deltaTime is static and holds the same value for all count frames.
            Time.deltaTime = seconds;
            for (int i = 0; i < count; i++)
                Runner.Update();
            return this;
        }

        public OutputBase Output(NodeFileEntry entry, int index) => Tree.FindOutput(entry.Outputs[index].Identity);
        public float FloatOf(NodeFileEntry entry, int index) => ((FloatOutput)Output(entry, index)).FloatValue;
        public bool BoolOf(NodeFileEntry entry, int index) => ((BoolOutput)Output(entry, index)).BoolValue;
        public Vector3 Vector3Of(NodeFileEntry entry, int index) => ((Vector3Output)Output(entry, index)).Vector3Value;
        public Vector4 Vector4Of(NodeFileEntry entry, int index) => ((Vector4Output)Output(entry, index)).Vector4Value;
        public NodeBase Node(NodeFileEntry entry) => Tree.FindNode(entry.Identity);
        /// <summary>
        /// Splits the captured text into lines and drops empty ones, so a trailing newline adds no
        /// entry.
        /// </summary>
        public string[] LogLines => Log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }
}
