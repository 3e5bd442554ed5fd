/*
 * Builds a float variable node whose pins follow its VarMode: IsSetter adds a float input and
 * IsGetter adds a float output carrying the value. A fresh node draws new pin ids and leaves links
 * unset. A loaded node takes ids and links from the file entry, and reads the value from the
 * file's float list only when it is a getter.
 */
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class FloatNode : NodeBase
    {
        // Fields
        private FloatOutput m_FloatOutput;
        private InputBase m_FloatInput;

        // Properties
        public override string NodeClassName => "Float";

        // Methods
        public FloatNode(NodeTree nodeTree, System.Guid nodeInstanceGuid, float v = 0.0f, VarMode varMode = VarMode.literal)
            : base(nodeTree, nodeInstanceGuid)
        {
            VariableMode = varMode;
            MakeIO(nodeInstanceGuid, v, System.Guid.NewGuid(), NodeTree.INVALID_GUID, System.Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public FloatNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // The saved mode is set before MakeIO, so the IsGetter and IsSetter checks below see it.
            VariableMode = nodeFileEntry.VarMode;
            // Each ternary indexes Inputs[0] or Outputs[0] only when that side exists, so a
            // setter-only entry needs no output and a getter-only entry no input; the unused ids
            // and links become INVALID_GUID, and a non-getter gets value 0.
            MakeIO( nodeFileEntry.Identity, IsGetter ? nodeFile.FloatList[nodeFileEntry.Outputs[0].Identity] : 0.0f,
                    IsSetter ? nodeFileEntry.Inputs[0].Identity : NodeTree.INVALID_GUID,
                    IsSetter ? nodeFileEntry.Inputs[0].ConnectionGuid : NodeTree.INVALID_GUID,
                    IsGetter ? nodeFileEntry.Outputs[0].Identity : NodeTree.INVALID_GUID,
                    IsGetter ? nodeFileEntry.Outputs[0].ConnectionGuid : NodeTree.INVALID_GUID
                 );
        }

        private void MakeIO(System.Guid nodeInstanceGuid, float v, System.Guid floatInputId, System.Guid floatInputRef, System.Guid floatOutputId, System.Guid floatOutputRef)
        {
            // When a mode passes both checks, the input is added before the output.
            if (IsSetter)
            {
                m_FloatInput = new InputBase(NodeTree, nodeInstanceGuid, floatInputId, "Float", NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
                m_FloatInput.OutputReference = floatInputRef;

                Inputs.Add(m_FloatInput);
            }

            if (IsGetter)
            {
                m_FloatOutput = new FloatOutput(NodeTree, nodeInstanceGuid, floatOutputId, null, IsEditable);
                m_FloatOutput.InputReference = floatOutputRef;
                // The value is set after construction, so v becomes the output's starting value, 0
                // by default.
                m_FloatOutput.FloatValue = v;

                Outputs.Add(m_FloatOutput);
            }
        }
    }
}
