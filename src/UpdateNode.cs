/*
 * Provides a Start flow output and a float output giving the last frame's duration in seconds. It
 * has no inputs, so it adds no run action of its own for incoming flow. A saved entry supplies the
 * identities and connections of the two outputs, in that order.
 */
using System;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class UpdateNode : NodeBase
    {
        public override string NodeClassName
        {
            get { return "Update"; }
        }

        public UpdateNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            AddIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), 
                NodeTree.INVALID_GUID);
        }

        public UpdateNode(NodeTree nodeTree, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // Output 0 is the Start flow and output 1 is the delta-seconds value.
            AddIO(nodeFileEntry.Identity, nodeFileEntry.Outputs[0].Identity, 
                nodeFileEntry.Outputs[0].ConnectionGuid,  nodeFileEntry.Outputs[1].Identity, 
                nodeFileEntry.Outputs[1].ConnectionGuid);
        }

        private void AddIO(Guid owner, Guid flowOutId, Guid flowOutConnectId, Guid deltaOutId, 
            Guid deltaOutConnectionId)
        {
            OutputBase flowOut = new OutputBase(NodeTree, owner, flowOutId, "Start", NodeFactory.VarType.Flow,
                NodeBase.SYMBOL_FLOW);
            flowOut.InputReference = flowOutConnectId;
            this.Outputs.Add(flowOut);

            // Time.deltaTime is read on each access rather than stored, so the value matches the
            // frame in which it is read.
            OutputBase deltaSeconds = new FloatOutput(NodeTree, owner, deltaOutId, 
                () => { return UnityEngine.Time.deltaTime; });
            deltaSeconds.InputReference = deltaOutConnectionId;
            deltaSeconds.DisplayName = "delta Seconds";
            this.Outputs.Add(deltaSeconds);
        }
    }
}
