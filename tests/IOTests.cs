/*
 * Unit tests for connectors used directly, with no graph file. Outputs are built from lambdas or
 * stored values and registered in a bare NodeTree. Inputs find them through that tree's Outputs
 * dictionary by Guid. The tests fix the conversions between value types, the text each output
 * class gives as a string, the defaults an input returns without a live output, and the choice a
 * typed output makes between a linked input and its stored value.
 */
using System;
using UnityEngine;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes.IO;
using Xunit;
using VarType = WorldBuilder.Nodes.NodeFactory.VarType;

namespace WorldBuilder.Nodes.Tests
{
    /// <summary>
    /// The rules in src/IO: how an input reads the output it is wired to, and how typed outputs
    /// forward a linked input.
    /// </summary>
    public class IOTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test starts with an empty tree and
        /// no reference provider.
        /// </summary>
        readonly NodeTree m_Tree = new NodeTree(null);

        /// <summary>
        /// An input of this type wired to the output, both known to the tree.
        /// </summary>
        InputBase Wired(VarType type, OutputBase output)
        {
            // The input reaches the output only by looking its Guid up in m_Tree.Outputs. Removing
            // the output from that dictionary breaks the link without touching the input.
            m_Tree.Outputs[output.OutputGuid] = output;
            var input = new InputBase(m_Tree, Guid.NewGuid(), Guid.NewGuid(), "", type);
            input.OutputReference = output.OutputGuid;
            m_Tree.Inputs[input.InputGuid] = input;
            return input;
        }

        /// <summary>
        /// Node Guids are empty because no node owns these outputs. The lambda gives the value each
        /// time it is read.
        /// </summary>
        IntOutput Int(int value) => new IntOutput(m_Tree, Guid.Empty, Guid.NewGuid(), () => value);
        FloatOutput Float(float value) => new FloatOutput(m_Tree, Guid.Empty, Guid.NewGuid(), () => value);
        Vector3Output Vector3(Vector3 value) => new Vector3Output(m_Tree, Guid.Empty, Guid.NewGuid(), () => value);
        Vector4Output Vector4(Vector4 value) => new Vector4Output(m_Tree, Guid.Empty, Guid.NewGuid(), () => value);
        ColorOutput Color(Color value) => new ColorOutput(m_Tree, Guid.Empty, Guid.NewGuid()) { ColorValue = value };

        [Fact]
        public void InputsConvertWhatTheirOutputGives()
        {
            // Any nonzero int reads as true, whatever VarType the input has.
            Assert.True(Wired(VarType.Int, Int(3)).GetBool());
            Assert.False(Wired(VarType.Int, Int(0)).GetBool());
            Assert.False(Wired(VarType.Bool, Int(0)).GetBool());
            // Float to int cuts toward zero: -2.9 becomes -2 and 2.9 becomes 2.
            Assert.Equal(-2, Wired(VarType.Float, Float(-2.9f)).GetInt());
            Assert.Equal(2, Wired(VarType.Int, Float(2.9f)).GetInt());
            Assert.Equal(3f, Wired(VarType.Float, Int(3)).GetFloat());

            // Scaled to 0..255 and cut, not clamped: 2 * 255 wraps to 254.
            Assert.Equal((Color)new Color32(127, 255, 254, 0), Wired(VarType.Color, Vector4(new Vector4(0.5f, 1, 2, 0))).GetColor());
            // A Vector3 gives an opaque colour: alpha becomes 255. 0.5 × 255 = 127.5 is cut to
            // 127.
            Assert.Equal((Color)new Color32(127, 0, 255, 255), Wired(VarType.Color, Vector3(new Vector3(0.5f, 0, 1))).GetColor());

            var colour = new Color(0.1f, 0.2f, 0.3f, 0.4f);
            // Reading a colour as a Vector3 drops its alpha. Reading it as a Vector4 keeps all
            // four channels.
            Assert.Equal(new Vector3(0.1f, 0.2f, 0.3f), Wired(VarType.Vector3, Color(colour)).GetVector3());
            Assert.Equal(new Vector4(0.1f, 0.2f, 0.3f, 0.4f), Wired(VarType.Vector4, Color(colour)).GetVector4());
        }

        [Fact]
        public void GetStringShowsEveryOutputClassAsText()
        {
            var lamp = new GameObject("lamp");
            var identifier = lamp.AddComponent<ObjectIdentifierData>();
            identifier.ObjectGuid = Guid.NewGuid();
            // The object is registered so the GameObjectOutput's Guid can be turned into its name,
            // lamp.
            ObjectManager.Instance.Register(identifier);

            Assert.Equal("3", Wired(VarType.String, Int(3)).GetString());
            Assert.Equal("True", Wired(VarType.String, new BoolOutput(m_Tree, Guid.Empty, Guid.NewGuid(), () => true)).GetString());
            // Float text follows the current culture, so the expected value is built the same way.
            Assert.Equal(1.5f.ToString(), Wired(VarType.String, Float(1.5f)).GetString());
            // Vectors are shown with two decimals for each component.
            Assert.Equal("(1.00, 2.00)", Wired(VarType.String, new Vector2Output(m_Tree, Guid.Empty, Guid.NewGuid(), () => new Vector2(1, 2))).GetString());
            Assert.Equal("(1.00, 2.00, 3.00)", Wired(VarType.String, Vector3(new Vector3(1, 2, 3))).GetString());
            Assert.Equal("(1.00, 2.00, 3.00, 4.00)", Wired(VarType.String, Vector4(new Vector4(1, 2, 3, 4))).GetString());
            Assert.Equal("lamp", Wired(VarType.String, new GameObjectOutput(m_Tree, Guid.Empty, Guid.NewGuid(), () => identifier.ObjectGuid)).GetString());
            Assert.Equal("words", Wired(VarType.String, new StringOutput(m_Tree, Guid.Empty, Guid.NewGuid(), () => "words")).GetString());
        }

        [Fact]
        public void InputsGiveDefaultsWhenUnwiredOrTheirOutputIsGone()
        {
            // Two ways to have no live output: never wired, or wired to an output that is then
            // removed from the tree.
            var unwired = new InputBase(m_Tree, Guid.NewGuid(), Guid.NewGuid(), "", VarType.Float);
            var stale = Wired(VarType.Float, Float(5));
            m_Tree.Outputs.Clear();

            foreach (var input in new[] { unwired, stale })
            {
                Assert.False(input.HasValidConnection());
                Assert.False(input.GetBool());
                Assert.Equal(0f, input.GetFloat());
                Assert.Equal(0, input.GetInt());
                Assert.Equal("", input.GetString());
                Assert.Equal(new Vector2(0, 0), input.GetVector2());
                Assert.Equal(new Vector3(0, 0, 0), input.GetVector3());
                Assert.Equal(new Vector4(0, 0, 0, 0), input.GetVector4());
                Assert.Equal(NodeTree.INVALID_GUID, input.GetGameObjectId());
                // Colour defaults to opaque white, not to all zeros like the vectors.
                Assert.Equal(new Color(1, 1, 1, 1), input.GetColor());
                Assert.Null(input.GetTaskDescription());
            }
        }

        [Fact]
        public void TypedOutputsForwardTheirLinkedInputElseGiveTheStoredValue()
        {
            var linked = Wired(VarType.Float, Float(3));
            var linkedBool = Wired(VarType.Bool, new BoolOutput(m_Tree, Guid.Empty, Guid.NewGuid(), () => false));
            var linkedVector = Wired(VarType.Vector3, Vector3(new Vector3(1, 2, 3)));
            // Each output stores 7, except the bool output, which stores true. Each is linked to
            // an input that reads a live output, so the linked value wins. The int comes from the
            // float 3, and the string is 3 as culture text. The int output is given a null
            // function, so its value comes from the link or the stored field.
            var intOutput = new IntOutput(m_Tree, Guid.Empty, Guid.NewGuid(), null) { IntValue = 7, LinkedInputReference = linked.InputGuid };
            var floatOutput = new FloatOutput(m_Tree, Guid.Empty, Guid.NewGuid()) { FloatValue = 7, LinkedInputReference = linked.InputGuid };
            var stringOutput = new StringOutput(m_Tree, Guid.Empty, Guid.NewGuid(), null) { StringValue = "7", LinkedInputReference = linked.InputGuid };
            var boolOutput = new BoolOutput(m_Tree, Guid.Empty, Guid.NewGuid(), null) { BoolValue = true, LinkedInputReference = linkedBool.InputGuid };
            var vectorOutput = new Vector3Output(m_Tree, Guid.Empty, Guid.NewGuid()) { Vector3Value = new Vector3(7, 7, 7), LinkedInputReference = linkedVector.InputGuid };

            Assert.Equal(3, intOutput.IntValue);
            Assert.Equal(3f, floatOutput.FloatValue);
            Assert.Equal(3f.ToString(), stringOutput.StringValue);
            Assert.False(boolOutput.BoolValue);
            Assert.Equal(new Vector3(1, 2, 3), vectorOutput.Vector3Value);

            // Clearing the tree's outputs breaks every linked input at once, so each output falls
            // back to its stored value.
            m_Tree.Outputs.Clear();

            Assert.Equal(7, intOutput.IntValue);
            Assert.Equal(7f, floatOutput.FloatValue);
            Assert.Equal("7", stringOutput.StringValue);
            Assert.True(boolOutput.BoolValue);
            Assert.Equal(new Vector3(7, 7, 7), vectorOutput.Vector3Value);
        }
    }
}
