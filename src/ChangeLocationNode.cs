/*
 * Ends flow by turning off the tree's run and asking the hopper reference to change to a stored
 * location path. The node has a single flow input and no outputs, so nothing in the graph
 * continues after it. The path is empty for a new node and is read from the saved file's string
 * list for a loaded one.
 */
using System;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class ChangeLocationNode : NodeBase
    {
        public override string NodeClassName
        {
            get { return "Change Location"; }
        }

        private InputBase m_FlowIn;

        string m_LocationPath;

        public ChangeLocationNode(NodeTree nodeTree, Guid nodeInstanceGuid, Guid gameObjectId)
            : base(nodeTree, nodeInstanceGuid)
        {
            VariableMode = NodeBase.VarMode.getter;

            m_LocationPath = "";

            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public ChangeLocationNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // The saved entry's extra-data id indexes the file's string list to recover the path.
            m_LocationPath = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];

            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity,
                nodeFileEntry.Inputs[0].ConnectionGuid);
        }

        private void MakeIO(Guid ownerId, Guid flowInId, Guid flowInRef)
        {
            m_FlowIn = new InputBase(NodeTree, ownerId, flowInId, "", NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            m_FlowIn.OutputReference = flowInRef;
            // Flow entering the node calls ChangeLocation directly; there is no flow output to
            // continue.
            m_FlowIn.RunAction = ChangeLocation;
            Inputs.Add(m_FlowIn);
        }

        void ChangeLocation()
        {
            // The tree's run is switched off first, and only then is the location change
            // requested.
            NodeTree.LogicRunner.SetRunTree(false);

            NodeTree.ReferenceProvider.HopperReference.ChangeLocation(m_LocationPath);
        }
    }
}
