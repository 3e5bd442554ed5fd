/*
 * Routes flow to one of two flow outputs depending on a bool condition read when flow arrives.
 * MakeIO builds flow in, condition, true and false in that order, either with fresh Guids or from
 * a saved entry's identities and connections. A branch runs only if its output is wired: the
 * target input is looked up in the tree by the output's reference, and its run action is executed.
 * An unwired branch ends flow without error.
 */
using System;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class IfNode : NodeBase
    {
        public override string NodeClassName
        {
            get { return "If"; }
        }
        private InputBase m_BoolInput = null;
        /// <summary>
        /// Kept in fields so RunAction can check each branch's connection.
        /// </summary>
        private OutputBase m_IfTrueOutput = null;
        private OutputBase m_IfFalseOutput = null;

        public IfNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), 
                NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), 
                NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Inputs 0 and 1 are flow and condition; outputs 0 and 1 are the true and false branches.
        /// </summary>
        public IfNode(NodeTree nodeTree, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity,
                nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity,
                nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Outputs[0].Identity, 
                nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, 
                nodeFileEntry.Outputs[1].ConnectionGuid);
        }

        private void MakeIO(Guid nodeInstanceGuid, Guid flowInputId, Guid flowInputRef, Guid boolInputId,
            Guid boolInputRef, Guid ifTrueOutputId, Guid ifTrueOutRef, Guid ifFalseOutputId, 
            Guid ifFalseOutputRef)
        {
            InputBase flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "",
                                NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);

            m_BoolInput = new InputBase(NodeTree, nodeInstanceGuid, boolInputId, "condition",
                            NodeFactory.VarType.Bool);
            m_BoolInput.OutputReference = boolInputRef;
            Inputs.Add(m_BoolInput);

            m_IfTrueOutput = new OutputBase(NodeTree, nodeInstanceGuid, ifTrueOutputId, "true",
                                NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            m_IfTrueOutput.InputReference = ifTrueOutRef;
            Outputs.Add(m_IfTrueOutput);

            m_IfFalseOutput = new OutputBase(NodeTree, nodeInstanceGuid, ifFalseOutputId, "false",
                NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            m_IfFalseOutput.InputReference = ifFalseOutputRef;
            Outputs.Add(m_IfFalseOutput);
        }
        
        public void RunAction()
        {
            // The condition is read once per run, so at most one branch is taken.
            bool result = m_BoolInput.GetBool();

            // A true condition with an unwired true output does not fall through to the false
            // branch, because the else-if also requires result to be false.
            if ( result && m_IfTrueOutput.InputReference != NodeTree.INVALID_GUID )
            {
                // The output's InputReference names the input on the next node, which is found
                // through the tree's input table.
                InputBase trueOutputInput = NodeTree.Inputs[m_IfTrueOutput.InputReference];

                if ( trueOutputInput != null )
                    trueOutputInput.ExcuteRunAction();
            }
            else if ( result == false && m_IfFalseOutput.InputReference != NodeTree.INVALID_GUID )
            {
                // Mirrors the true branch for a false condition.
                InputBase falseOutputInput = NodeTree.Inputs[m_IfFalseOutput.InputReference];

                if ( falseOutputInput != null )
                    falseOutputInput.ExcuteRunAction();
            }
        }
    }
}
