/*
 * Checks how signal nodes and literal nodes behave once a graph is loaded. Signals are registered
 * in the shared SignalsManager.Instance under fresh guids, and the nodes are given the same guid
 * string; setter nodes write the signal during frames, and event nodes pass the old and new values
 * to Debug nodes whose lines are collected in LogLines. The literal test needs only Load, with no
 * frames, to read back saved values.
 */
using System;
using UnityEngine;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Signals;
using Xunit;

namespace WorldBuilder.Nodes.Tests
{
    public class SignalTests
    {
        [Fact]
        public void FlowWritesTheSignalAndItsEventFiresWithOldAndNewValue()
        {
            var graph = new Graph();
            var signal = new IntSignal();
            // The signal starts at 2, so the event has a distinct old value to report when the
            // setter writes 5.
            signal.ChangeValue(2);
            var signalGuid = Guid.NewGuid();
            SignalsManager.Instance.Register(signalGuid, signal);

            var setter = graph.Add("Int Signal", 2, 2, signalGuid.ToString());
            graph.Update(setter);
            graph.Wire(graph.Number(5), 0, setter, 1);

            var changed = graph.Add("Int Signal Event", 0, 3, signalGuid.ToString());
            var logOld = graph.Add("Debug", 2, 1);
            var logNew = graph.Add("Debug", 2, 1);
            graph.Wire(changed, 0, logOld, 0);
            graph.Wire(changed, 1, logOld, 1);
            // The flow output of logOld drives logNew, so the old value is logged before the new
            // one, giving the order 2 then 5.
            graph.Wire(logOld, 0, logNew, 0);
            graph.Wire(changed, 2, logNew, 1);
            var text = new StringSignal();
            var textGuid = Guid.NewGuid();
            SignalsManager.Instance.Register(textGuid, text);
            // A second event, on a string signal, is added so the check below can show that
            // deleting it unhooks it too.
            var textChanged = graph.Add("String Signal Event", 0, 3, textGuid.ToString());

            graph.Load().Frames(2);

            Assert.Equal(5, signal.Value);
            Assert.Equal(new[] { "2", "5" }, graph.LogLines);

            // A deleted event node no longer hears its signal.
            var intEvent = graph.Node(changed);
            var textEvent = graph.Node(textChanged);
            intEvent.DestroyNode();
            textEvent.DestroyNode();
            // These changes come after both event nodes are destroyed, so their outputs must keep
            // what they held before.
            signal.ChangeValue(9);
            text.ChangeValue("late");
            // The int event still holds 5 from the change made during the frames, not 9.
            Assert.Equal(5, ((IntOutput)intEvent.Outputs[2]).IntValue);
            Assert.Equal("", ((StringOutput)textEvent.Outputs[2]).StringValue);
        }

        [Fact]
        public void ObjectSignalTakesTheWiredObjectAndItsEventGivesTheNewOne()
        {
            var graph = new Graph();
            var lamp = Graph.NewObject("lamp");
            var signal = new ObjectSignal();
            var signalGuid = Guid.NewGuid();
            SignalsManager.Instance.Register(signalGuid, signal);
            var setter = graph.Add("Object Signal", 2, 2, signalGuid.ToString());
            graph.Update(setter);
            graph.Wire(graph.SceneObject(lamp), 1, setter, 1);
            var changed = graph.Add("Object Signal Event", 0, 3, signalGuid.ToString());
            var debug = graph.Add("Debug", 2, 1);
            graph.Wire(changed, 0, debug, 0);
            // Output 2 of the event carries the new object, and Debug logs it by the object's
            // name, lamp.
            graph.Wire(changed, 2, debug, 1);

            graph.Load().Frames(1);

            // The signal holds the object's guid from ObjectIdentifierData, not the GameObject
            // itself.
            Assert.Equal(lamp.GetComponent<ObjectIdentifierData>().ObjectGuid, signal.Value);
            Assert.Equal(new[] { "lamp" }, graph.LogLines);
        }

        [Fact]
        public void LiteralsGiveTheValuesSavedInTheFile()
        {
            var graph = new Graph();
            var number = graph.Float(1.5f);
            var vector2 = graph.Vector2(new Vector2(1, 2));
            var vector3 = graph.Vector3(new Vector3(1, 2, 3));
            var vector4 = graph.Vector4(new Vector4(1, 2, 3, 4));
            var integer = graph.Number(7);
            var flag = graph.Bool(true);
            var text = graph.Text("words");
            var colour = graph.Color(new Color(0.5f, 0.25f, 0, 1));
            // A float or bool saved as a setter keeps its input and the link to it.
            var floatSetter = graph.Add("Literal Float", 1, 0, varMode: NodeBase.VarMode.setter);
            // The wire from number into input 0 of the setter must survive loading; it is read
            // back through Tree.FindInput at the end.
            graph.Wire(number, 0, floatSetter, 0);
            var boolSetter = graph.Add("Literal Boolean", 1, 0, varMode: NodeBase.VarMode.setter);
            graph.Wire(flag, 0, boolSetter, 0);

            // Only Load runs, so each literal output is expected to hold its saved value before
            // any frame.
            graph.Load();

            Assert.Equal(1.5f, graph.FloatOf(number, 0));
            Assert.Equal(new Vector2(1, 2), ((Vector2Output)graph.Output(vector2, 0)).Vector2Value);
            Assert.Equal(new Vector3(1, 2, 3), graph.Vector3Of(vector3, 0));
            Assert.Equal(new Vector4(1, 2, 3, 4), graph.Vector4Of(vector4, 0));
            Assert.Equal(7, ((IntOutput)graph.Output(integer, 0)).IntValue);
            Assert.True(graph.BoolOf(flag, 0));
            Assert.Equal("words", ((StringOutput)graph.Output(text, 0)).StringValue);
            Assert.Equal(new Color(0.5f, 0.25f, 0, 1), ((ColorOutput)graph.Output(colour, 0)).ColorValue);
            // The setters' inputs are looked up by identity in the loaded tree and must read the
            // values of the literals wired into them, 1.5 and true.
            Assert.Equal(1.5f, graph.Tree.FindInput(floatSetter.Inputs[0].Identity).GetFloat());
            Assert.True(graph.Tree.FindInput(boolSetter.Inputs[0].Identity).GetBool());
        }
    }
}
