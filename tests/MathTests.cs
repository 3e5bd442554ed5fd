/*
 * Tests for arithmetic, comparison, function and interpolation nodes. Most use Run, which puts the
 * node after one Update node, feeds its inputs from literal nodes and runs one frame. The result
 * is then read from the node's output 1, while output 0 passes flow on. Near compares
 * four-component results by their summed absolute difference, for values that carry rounding.
 */
using System;
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using Xunit;

namespace WorldBuilder.Nodes.Tests
{
    public class MathTests
    {
        /// <summary>
        /// Runs one frame of Update -> node, with the values wired to the node's inputs after its
        /// flow input.
        /// </summary>
        static Graph Run(string className, int inputs, out NodeFileEntry node, string extraData, params Func<Graph, NodeFileEntry>[] values)
        {
            var graph = new Graph();
            // The inputs count includes flow input 0, so a two-operand node takes 3. Every node
            // gets 2 outputs: flow and result.
            node = graph.Add(className, inputs, 2, extraData);
            graph.Update(node);
            for (int i = 0; i < values.Length; i++)
                graph.Wire(values[i](graph), 0, node, i + 1);
            return graph.Load().Frames(1);
        }

        public static void Near(Vector4 expected, Vector4 actual)
        {
            // The test passes when the four absolute differences add up to less than 0.0001.
            Assert.True(Math.Abs(expected.x - actual.x) + Math.Abs(expected.y - actual.y) + Math.Abs(expected.z - actual.z)
                + Math.Abs(expected.w - actual.w) < 1e-4, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void AddFloats()
        {
            var graph = Run("x+y", 3, out var add, null, g => g.Float(1.5f), g => g.Float(2));

            Assert.Equal(3.5f, graph.FloatOf(add, 1));
        }

        [Fact]
        public void MultiplyFloats()
        {
            // An int literal feeds a float multiply, so the node must read the int as a float: 3 ×
            // 4 = 12.
            var graph = Run("x*y", 3, out var multiply, null, g => g.Float(3), g => g.Number(4));

            Assert.Equal(12f, graph.FloatOf(multiply, 1));
        }

        [Fact]
        public void ScalarTimesVector2()
        {
            var graph = Run("x*(x,y)", 3, out var multiply, null, g => g.Float(2), g => g.Vector2(new Vector2(1, 3)));

            Assert.Equal(new Vector2(2, 6), ((WorldBuilder.Nodes.IO.Vector2Output)graph.Output(multiply, 1)).Vector2Value);
        }

        [Fact]
        public void ScalarTimesVector3()
        {
            var graph = Run("x*(x,y,z)", 3, out var multiply, null, g => g.Float(2), g => g.Vector3(new Vector3(1, 2, 3)));

            Assert.Equal(new Vector3(2, 4, 6), graph.Vector3Of(multiply, 1));
        }

        [Fact]
        public void AddVector3s()
        {
            var graph = Run("(x,y,z)+(x,y,z)", 3, out var add, null, g => g.Vector3(new Vector3(1, 2, 3)), g => g.Vector3(new Vector3(4, 5, 6)));

            Assert.Equal(new Vector3(5, 7, 9), graph.Vector3Of(add, 1));
        }

        [Fact]
        public void CompareUsesTheSavedOperator()
        {
            // The extra data string picks the operator: 2 <= 2 is true and 2 < 2 is false.
            var lessOrEqual = Run("Compare(x,y)", 3, out var compare, "<=", g => g.Float(2), g => g.Float(2));
            Assert.True(lessOrEqual.BoolOf(compare, 1));

            var less = Run("Compare(x,y)", 3, out compare, "<", g => g.Float(2), g => g.Float(2));
            Assert.False(less.BoolOf(compare, 1));
        }

        [Fact]
        public void DegreeInversesGiveTheirAngleInDegrees()
        {
            var graph = new Graph();
            // The extra data names the function. Each node's flow output 0 goes to the next one's
            // flow input, so one Update runs all three in one frame.
            var asin = graph.Add("f(x)", 2, 2, "deg asin");
            var acos = graph.Add("f(x)", 2, 2, "deg acos");
            var atan = graph.Add("f(x)", 2, 2, "deg atan");
            graph.Update(asin);
            graph.Wire(asin, 0, acos, 0);
            graph.Wire(acos, 0, atan, 0);
            graph.Wire(graph.Float(0.5f), 0, asin, 1);
            graph.Wire(graph.Float(0.5f), 0, acos, 1);
            graph.Wire(graph.Float(1), 0, atan, 1);

            graph.Load().Frames(1);

            // asin 0.5 is 30°, acos 0.5 is 60° and atan 1 is 45°, each checked to three decimals.
            Assert.Equal(30, graph.FloatOf(asin, 1), 3);
            Assert.Equal(60, graph.FloatOf(acos, 1), 3);
            Assert.Equal(45, graph.FloatOf(atan, 1), 3);
        }

        [Fact]
        public void LerpVector3BlendsWithTClamped()
        {
            Func<Graph, NodeFileEntry> a = g => g.Vector3(new Vector3(0, 0, 0)), b = g => g.Vector3(new Vector3(4, 8, 12));

            var quarter = Run("Lerp(V3a,V3b,t)", 4, out var lerp, null, a, b, g => g.Float(0.25f));
            // t = 0.25 takes a quarter of (4, 8, 12), which is (1, 2, 3).
            Assert.Equal(new Vector3(1, 2, 3), quarter.Vector3Of(lerp, 1));

            var beyond = Run("Lerp(V3a,V3b,t)", 4, out lerp, null, a, b, g => g.Float(1.5f));
            // t = 1.5 is clamped to 1, so the result is b itself.
            Assert.Equal(new Vector3(4, 8, 12), beyond.Vector3Of(lerp, 1));
        }

        [Fact]
        public void LerpVector4BlendsAColourAndAVector()
        {
            var graph = Run("Lerp(V4a,V4b,t)", 4, out var lerp, null,
                g => g.Color(new Color(1, 0, 0, 1)), g => g.Vector4(new Vector4(0, 0, 1, 1)), g => g.Float(0.5f));

            // A red colour literal, read as (1, 0, 0, 1), blends halfway with (0, 0, 1, 1) to give
            // (0.5, 0, 0.5, 1).
            Assert.Equal(new Vector4(0.5f, 0, 0.5f, 1), graph.Vector4Of(lerp, 1));
        }

        [Fact]
        public void SlerpHalfwayBetweenTwoRotations()
        {
            // Rotations are given as Vector4 (x, y, z, w). The first is the identity, and the
            // second is a quarter turn about y, with sin 45° = cos 45° = √0.5.
            float half = (float)Math.Sqrt(0.5);
            var graph = Run("Slerp(R1,R2,t)", 4, out var slerp, null,
                g => g.Vector4(new Vector4(0, 0, 0, 1)), g => g.Vector4(new Vector4(0, half, 0, half)), g => g.Float(0.5f));

            // Halfway to a quarter turn about y is an eighth turn.
            Near(new Vector4(0, (float)Math.Sin(Math.PI / 8), 0, (float)Math.Cos(Math.PI / 8)), graph.Vector4Of(slerp, 1));
        }
    }
}
