using System;
using UnityEngine;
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
            signal.ChangeValue(2);
            var signalGuid = Guid.NewGuid();
            SignalsManager.Instance.Register(signalGuid, signal);

            var setter = graph.Add("Int Signal", 2, 2, signalGuid.ToString());
            graph.Update(setter);
            var number = graph.Add("Literal Number", 0, 1, varMode: NodeBase.VarMode.literal);
            graph.File.IntList[number.Outputs[0].Identity] = 5;
            graph.Wire(number, 0, setter, 1);

            var changed = graph.Add("Int Signal Event", 0, 3, signalGuid.ToString());
            var logOld = graph.Add("Debug", 2, 1);
            var logNew = graph.Add("Debug", 2, 1);
            graph.Wire(changed, 0, logOld, 0);
            graph.Wire(changed, 1, logOld, 1);
            graph.Wire(logOld, 0, logNew, 0);
            graph.Wire(changed, 2, logNew, 1);

            graph.Load().Frames(2);

            Assert.Equal(5, signal.Value);
            Assert.Equal(new[] { "2", "5" }, graph.LogLines);
        }
    }
}
