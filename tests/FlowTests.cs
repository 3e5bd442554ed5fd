using System;
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using Xunit;

namespace WorldBuilder.Nodes.Tests
{
    public class FlowTests
    {
        /// <summary>
        /// An Import/Export node passing flow between an If and a Debug node.
        /// </summary>
        static Graph IfThroughImportExport(out NodeFileEntry port)
        {
            var graph = new Graph();
            var branch = graph.Add("If", 2, 2);
            graph.Update(branch);
            graph.Wire(graph.Bool(true), 0, branch, 1);
            port = graph.Add("Import/Export", 1, 1);
            graph.File.StringList[port.Inputs[0].Identity] = "in";
            graph.File.StringList[port.Outputs[0].Identity] = "out";
            var debug = graph.Add("Debug", 2, 1);
            graph.Wire(branch, 0, port, 0);
            graph.Wire(port, 0, debug, 0);
            graph.Wire(graph.Text("through"), 0, debug, 1);
            return graph;
        }

        [Fact]
        public void IfHandsFlowThroughAnImportExportNode()
        {
            var graph = IfThroughImportExport(out _);

            graph.Load().Frames(1);

            Assert.Equal(new[] { "through" }, graph.LogLines);
        }
    }
}
