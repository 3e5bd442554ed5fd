/*
 * Rebuilds a node whose single optional input and single optional output take their type, name and
 * link from a saved file entry. The node is destroyed once either slot's link is cleared. The
 * variable mode gains setter for an input and getter for an output, so a node with both carries
 * both flags.
 */
using System;
using WorldBuilder.Nodes.IO;
using static WorldBuilder.Nodes.NodeFactory;
using static WorldBuilder.Nodes.IO.IOBase;

namespace WorldBuilder.Nodes
{
	public class ImportExportNode : NodeBase
	{
		private InputBase m_GenericInput;
		private OutputBase m_GenericOutput;

		public override string NodeClassName => "Import/Export";

		/// <summary>
		/// Creates a node with no inputs or outputs at all; only the file constructor builds slots.
		/// </summary>
		public ImportExportNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
		{
		}

		public ImportExportNode(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFile nodeFile, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
		{
			// Create input
			if (nodeFileEntry.Inputs.Count > 0)
			{
				var type = nodeFileEntry.Inputs[0].Type;
				VariableMode |= VarMode.setter;

				m_GenericInput = new InputBase(
					NodeTree,
					NodeInstanceGuid,
                    nodeFileEntry.Inputs[0].Identity,
					nodeFile.StringList[nodeFileEntry.Inputs[0].Identity],
					type,
					type == VarType.Flow ? SYMBOL_FLOW : SYMBOL_CIRCLE_FILLED);
				m_GenericInput.OutputReference = nodeFileEntry.Inputs[0].ConnectionGuid;
				m_GenericInput.OnOutputRefChanged += DestroyWhenRefChanged;

				Inputs.Add(m_GenericInput);
			}

			// Create output
			if (nodeFileEntry.Outputs.Count > 0)
			{
				var type = nodeFileEntry.Outputs[0].Type;
				VariableMode |= VarMode.getter;

				m_GenericOutput = new ExportOutput(
					NodeTree,
					NodeInstanceGuid,
					nodeFileEntry.Outputs[0].Identity,
					nodeFile.StringList[nodeFileEntry.Outputs[0].Identity],
					type,
					type == VarType.Flow ? SYMBOL_FLOW : SYMBOL_CIRCLE_FILLED);
                m_GenericOutput.InputReference = nodeFileEntry.Outputs[0].ConnectionGuid;
				m_GenericOutput.OnInputRefChanged += DestroyWhenRefChanged;

				Outputs.Add(m_GenericOutput);
			}

			Title = nodeFileEntry.Title;
		}

		private void DestroyWhenRefChanged(Guid newReference)
		{
			// Only a reset to INVALID_GUID, meaning the link was removed, destroys the node; a
			// change to another link is ignored.
			if (newReference == NodeTree.INVALID_GUID)
			{
				DestroyNode();
			}
		}
	}
}
