using System;
using UnityEngine;
using Xunit;

namespace WorldBuilder.Nodes.Tests
{
    public class MathTests
    {
        [Fact]
        public void ScalarTimesVector3()
        {
            var graph = new Graph();
            var multiply = graph.Add("x*(x,y,z)", 3, 2);
            graph.Update(multiply);
            graph.Wire(graph.Float(2), 0, multiply, 1);
            graph.Wire(graph.Vector3(new Vector3(1, 2, 3)), 0, multiply, 2);

            graph.Load().Frames(1);

            Assert.Equal(new Vector3(2, 4, 6), graph.Vector3Of(multiply, 1));
        }

        [Fact]
        public void DegreeInversesGiveTheirAngleInDegrees()
        {
            var graph = new Graph();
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

            Assert.Equal(30, graph.FloatOf(asin, 1), 3);
            Assert.Equal(60, graph.FloatOf(acos, 1), 3);
            Assert.Equal(45, graph.FloatOf(atan, 1), 3);
        }
    }
}
