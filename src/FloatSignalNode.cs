/*
 * Writes and reads a float signal chosen by a variable GUID. When the flow input fires, RunAction
 * pushes the value input's float into the signal and then runs the flow onward, while the value
 * output reads the signal's current value on demand. The pins are two inputs (flow, value) and two
 * outputs (flow, value) in that order, and the load constructor maps them by index.
 */
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Signals;

namespace WorldBuilder.Nodes
{
    public class FloatSignalNode : NodeBase
    {
        // Fields
        private OutputBase m_FlowOutput;
        private FloatOutput m_FloatOutput;
        private InputBase m_FloatInput;

        private System.Guid m_VarGuid;
        private FloatSignal m_FloatSignal;

        // Properties
        public override string NodeClassName => "Float Signal";

        // Methods
        public FloatSignalNode(NodeTree nodeTree, System.Guid varGuid)
            : base(nodeTree, System.Guid.NewGuid())
        {
            m_VarGuid = varGuid;
            // MakeIO looks the signal up through m_VarGuid, so the field has to be set before this
            // call.
            MakeIO( NodeInstanceGuid, System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                    System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                    System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                    System.Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public FloatSignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // The GUID is stored as text in the file's string list, and a malformed string makes
            // Guid.Parse throw.
            string varGuidText = ( nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "00000000-0000-0000-0000-000000000000";
            m_VarGuid = System.Guid.Parse(varGuidText);

            MakeIO( nodeFileEntry.Identity,
                    nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
                    nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
                    nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                    nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid
         );
        }

        private void MakeIO(System.Guid nodeInstanceGuid,
                            System.Guid flowInputId, System.Guid flowInputRef,
                            System.Guid floatInputId, System.Guid floatInputRef,
                            System.Guid flowOutputId, System.Guid flowOutputRef,
                            System.Guid floatOutputId, System.Guid floatOutputRef )
        {
            InputBase flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            // Wiring the flow input to RunAction is what makes an incoming flow write the signal.
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);

            m_FloatInput = new InputBase(NodeTree, nodeInstanceGuid, floatInputId, "Value", NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
            m_FloatInput.OutputReference = floatInputRef;
            Inputs.Add(m_FloatInput);

            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);

            m_FloatOutput = new FloatOutput(NodeTree, nodeInstanceGuid, floatOutputId, GetValue, false);
            m_FloatOutput.InputReference = floatOutputRef;
            m_FloatOutput.DisplayName = "Value";
            Outputs.Add(m_FloatOutput);

            // Nothing subscribes to the signal here; the value output polls it through GetValue
            // instead. A failed lookup leaves the field null, and both RunAction and GetValue
            // handle that.
            m_FloatSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as FloatSignal;
            if (m_FloatSignal == null)
            {
                Debug.LogError(string.Format("SignalsManager.Instance.GetValueByGuid( {0} ) is null.", m_VarGuid));
            }
        }

        private void RunAction()
        {
            // The input's float is read when the flow arrives; with no signal the write is
            // skipped, yet Run still passes the flow on.
            m_FloatSignal?.ChangeValue(m_FloatInput.GetFloat());
            Run();
        }

        private float GetValue()
        {
            // With no signal every read logs an error and yields 0.
            if (m_FloatSignal == null)
            {
                Debug.LogError("m_FloatSignal is null.");
                return 0.0f;
            }
            return m_FloatSignal.Value;
        }
    }
}
