/*
 * Tests for loading and running whole graphs. They check that the runner runs Update flow only
 * while its run flag is on, and that every node class the factory describes builds from a saved
 * entry. They also check how unknown classes, failing loads, repeated connector Guids and
 * destroyed nodes are handled. Signals and scene objects are registered in the shared managers
 * before loading, because nodes refer to them by Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WorldBuilder.Core.Components;
using WorldBuilder.Signals;
using Xunit;

namespace WorldBuilder.Nodes.Tests
{
    public class RunnerTests
    {
        [Fact]
        public void RunnerLoadsAGraphAndRunsItsUpdateFlowEachFrameWhileRunning()
        {
            var graph = new Graph();
            var debug = graph.Add("Debug", 2, 1);
            graph.Update(debug);
            graph.Wire(graph.Text("hello"), 0, debug, 1);

            graph.Load().Frames(3);
            graph.Runner.SetRunTree(false);
            // After SetRunTree(false), the two extra frames log nothing, so only the first three
            // frames' lines remain.
            graph.Frames(2);

            Assert.Equal(new[] { "hello", "hello", "hello" }, graph.LogLines);
        }

        [Fact]
        public void EveryKindOfNodeLoadsFromItsSavedEntry()
        {
            var graph = new Graph();
            var gameObject = Graph.NewObject("cube");
            var signals = new Dictionary<string, Guid>();
            foreach (var (kind, signal) in new (string, object)[] { ("Bool", new BoolSignal()), ("Int", new IntSignal()),
                ("Float", new FloatSignal()), ("String", new StringSignal()), ("Object", new ObjectSignal()) })
            {
                signals[kind] = Guid.NewGuid();
                // One signal per kind is registered under a new Guid. The first word of a signal
                // class name is used as the key to pick its Guid.
                SignalsManager.Instance.Register(signals[kind], signal);
            }
            // Connector counts for classes that need a fixed layout.
            var connectors = new Dictionary<string, (int, int)>
            {
                ["Update"] = (0, 2), ["If"] = (2, 2), ["Tasks"] = (1, 1), ["Complete Task"] = (2, 1), ["Delay"] = (3, 1),
                ["Timer"] = (2, 2), ["x*y"] = (3, 2), ["x*(x,y)"] = (3, 2), ["x*(x,y,z)"] = (3, 2), ["x+y"] = (3, 2),
                ["(x,y,z)+(x,y,z)"] = (3, 2), ["Compare(x,y)"] = (3, 2), ["Is Identical (objA, objB)"] = (3, 2),
                ["f(x)"] = (2, 2), ["Lerp(V3a,V3b,t)"] = (4, 2), ["Lerp(V4a,V4b,t)"] = (4, 2), ["Slerp(R1,R2,t)"] = (4, 2),
                ["Rotate(scene object)"] = (6, 2), ["Debug"] = (2, 1), ["Set Material Properties"] = (3, 1),
                ["Audio Player"] = (5, 2), ["Video Player"] = (5, 2), ["Trigger Zone"] = (5, 2), ["Display Text"] = (3, 1),
                ["Change Location"] = (1, 0), ["Group"] = (0, 0), ["Import/Export"] = (0, 0), ["Scene Object"] = (8, 8),
            };
            // Extra data for the classes that read it on load. Signal entries get their signal's
            // Guid as text instead.
            var extraData = new Dictionary<string, string> { ["Compare(x,y)"] = "<", ["f(x)"] = "Abs", ["Change Location"] = "next" };

            foreach (string name in Graph.ClassNames)
            {
                string signalKind = name.Split(' ')[0];
                bool isSignal = name.Contains("Signal");
                // Classes not listed fall back by name: signals ending in Event get 0 inputs and 3
                // outputs, other signals 2 and 2, and everything else 0 inputs and 1 output.
                var (inputs, outputs) = connectors.GetValueOrDefault(name, isSignal ? (name.EndsWith("Event") ? 0 : 2, name.EndsWith("Event") ? 3 : 2) : (0, 1));
                var entry = graph.Add(name, inputs, outputs, isSignal ? signals[signalKind].ToString() : extraData.GetValueOrDefault(name),
                    name.StartsWith("Literal") ? NodeBase.VarMode.literal : NodeBase.VarMode.getter);
                if (outputs == 0)
                    continue;
                // Output 0's Guid gets a value in every table, so a node finds its saved value
                // whatever type it reads.
                Guid value = entry.Outputs[0].Identity;
                graph.File.FloatList[value] = 1;
                graph.File.IntList[value] = 1;
                graph.File.BoolList[value] = true;
                graph.File.StringList[value] = "text";
                graph.File.Vector2List[value] = new Vector2(1, 2);
                graph.File.Vector3List[value] = new Vector3(1, 2, 3);
                graph.File.Vector4List[value] = new Vector4(1, 2, 3, 4);
                // Output 1 gets the object's Guid, where the Scene Object node looks for it.
                if (outputs > 1)
                    graph.File.GameObjectReferenceList[entry.Outputs[1].Identity] = gameObject.GetComponent<ObjectIdentifierData>().ObjectGuid;
            }

            graph.Load();

            // Both counts are 46, so each entry became a node. The empty log means no load error
            // was written.
            Assert.Equal(46, graph.File.Entries.Count);
            Assert.Equal(46, graph.Tree.NodeList.Count);
            Assert.Empty(graph.LogLines);
        }

        [Fact]
        public void UnknownNodeClassIsLoggedAndLeftOutWhileTheRestRuns()
        {
            var graph = new Graph();
            var debug = graph.Add("Debug", 2, 1);
            graph.Update(debug);
            graph.Wire(graph.Text("still here"), 0, debug, 1);
            var unknown = graph.Add("Group", 0, 0);
            // A real class's entry with a fresh ClassGuid that no description has.
            unknown.ClassGuid = Guid.NewGuid();

            graph.Load().Frames(1);

            Assert.Null(graph.Tree.FindNode(unknown.Identity));
            // The first log line names the unknown Guid. The Debug node still logs in the second,
            // so loading went on past the bad entry.
            Assert.Contains(unknown.ClassGuid.ToString(), graph.LogLines[0]);
            Assert.Equal("still here", graph.LogLines[1]);
        }

        [Fact]
        public void CreateNodeGivesNullAndLeavesTheTreeForAnUnknownClassOrAFailingLoad()
        {
            var graph = new Graph();
            var tree = new NodeTree(graph);
            var unknown = graph.Add("Group", 0, 0);
            unknown.ClassGuid = Guid.NewGuid();
            // A Debug entry without its connectors, whose load fails.
            var broken = graph.Add("Debug", 0, 0);

            Assert.Null(tree.NodeFactory.CreateNode(tree, graph, graph.File, unknown));
            Assert.Null(tree.NodeFactory.CreateNode(tree, graph, graph.File, broken));
            Assert.Empty(tree.NodeList);
            // The failure is logged with the entry's ClassGuid, and CreateNode adds nothing to the
            // tree in either case.
            Assert.StartsWith("cannot create node of class " + broken.ClassGuid, graph.LogLines[0]);
        }

        [Fact]
        public void CompileIOThrowsOnARepeatedConnectorGuid()
        {
            var graph = new Graph();
            var first = graph.Add("Update", 0, 2);
            var second = graph.Add("Update", 0, 2);
            // Two outputs now share one Guid, and the test expects Load to throw
            // ArgumentException.
            second.Outputs[1].Identity = first.Outputs[1].Identity;

            Assert.Throws<ArgumentException>(() => graph.Load());
        }

        [Fact]
        public void DestroyNodeClearsItsLinksAtBothEndsAndLeavesTheTree()
        {
            var graph = new Graph();
            var debug = graph.Add("Debug", 2, 1);
            var update = graph.Update(debug);
            var text = graph.Text("gone");
            graph.Wire(text, 0, debug, 1);
            graph.Load();

            graph.Node(debug).DestroyNode();
            graph.Frames(1);

            Assert.Null(graph.Node(debug));
            // After the destroy, the Update's and the text literal's outputs both point at
            // INVALID_GUID, and the frame that follows logs nothing.
            Assert.Equal(NodeTree.INVALID_GUID, graph.Output(update, 0).InputReference);
            Assert.Equal(NodeTree.INVALID_GUID, graph.Output(text, 0).InputReference);
            Assert.Empty(graph.LogLines);
        }
    }
}
