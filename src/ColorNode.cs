/*
 * Builds a node with one color output. A fresh node starts at yellow with a new output id and no
 * link, while a loaded node restores its id, link and color from the file entry. Both constructors
 * hand off to Initialize, which creates the output, sets its value and link, and adds it to
 * Outputs.
 */
using System;
using UnityEngine;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class ColorNode : NodeBase
    {
        // Fields
        private ColorOutput m_ColorOutput;

        // Properties
        public override string NodeClassName => "Color";

        // Logic
        public ColorNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            Initialize( nodeInstanceGuid,
                        Color.yellow,
                        Guid.NewGuid(), NodeTree.INVALID_GUID );
        }

        public ColorNode(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFile nodeFile, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // Only this load path sets VariableMode; the other constructor leaves it untouched.
            VariableMode = VarMode.editable;
            // The color is looked up in the file's Vector4 list under the first output's id and
            // turned into a Color by Unity's implicit Vector4-to-Color conversion.
            Initialize( nodeFileEntry.Identity,
                        nodeFile.Vector4List[nodeFileEntry.Outputs[0].Identity],
                        nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid );
        }

        // Methods
        private void Initialize(Guid nodeInstanceGuid, Color colorValue, Guid outputId, Guid outputRef)
        {
            m_ColorOutput = new ColorOutput(NodeTree, nodeInstanceGuid, outputId);
            m_ColorOutput.ColorValue = colorValue;
            m_ColorOutput.InputReference = outputRef;

            Outputs.Add(m_ColorOutput);
        }
    }
}
