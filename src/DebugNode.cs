/*
 * Writes the value arriving on a text input to the Unity console each time its flow input runs,
 * then calls Run(). Both constructors go through MakeIO: one passes fresh slot Guids with no
 * links, and the other passes the identities and links read back from a saved entry. The order in
 * which MakeIO adds slots is therefore also the order in which a saved entry is read.
 */
using System;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes.IO;
using static UnityEngine.Debug;
using static WorldBuilder.Nodes.NodeFactory;
using static WorldBuilder.Nodes.IO.IOBase;

namespace WorldBuilder.Nodes
{
	public class DebugNode : NodeBase
	{
		private InputBase m_StringInput;
		private OutputBase m_FlowOutput;

		public override string NodeClassName => "Debug";

		public DebugNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
		{
            MakeIO(
                nodeInstanceGuid,
                Guid.NewGuid(), NodeTree.INVALID_GUID, // flow input id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // string input id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID // flow output id & ref
            );
		}

		/// <summary>
		/// Reads Inputs[0] as the flow slot and Inputs[1] as the text slot, matching the order
		/// MakeIO adds them; an entry with fewer slots makes the indexing throw.
		/// </summary>
		public DebugNode(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
		{
			MakeIO(
				nodeFileEntry.Identity,
                nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, // flow input id & ref
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, // string input id & ref
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid // flow output id & ref
            );
		}

		private void MakeIO(Guid nodeInstanceGuid,
            Guid flowInputId, Guid flowInputRef,
            Guid stringInputId, Guid stringInputRef,
            Guid flowOutputId, Guid flowOutputRef
			)
		{
			var flowInput = new InputBase(
				NodeTree,
				nodeInstanceGuid,
				flowInputId,
				"",
				VarType.Flow,
				SYMBOL_FLOW);
			flowInput.OutputReference = flowInputRef;
			// This is the only place in this file where RunAction is handed out, so logging
			// happens through the flow input.
			flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);

			m_StringInput = new InputBase(
				NodeTree,
				nodeInstanceGuid,
				stringInputId,
				"text",
				VarType.String,
				SYMBOL_CIRCLE_FILLED);
			// Lists further types, besides String, that the text input takes; for these, GetString
			// supplies what Log prints.
			m_StringInput.CompatibleTypes = new() { VarType.GameObject, VarType.Float, VarType.Bool, VarType.Int, VarType.Vector2, VarType.Vector3, VarType.Vector4 };
			m_StringInput.OutputReference = stringInputRef;
			Inputs.Add(m_StringInput);

			m_FlowOutput = new OutputBase(
				NodeTree,
				nodeInstanceGuid,
				flowOutputId,
				"",
				VarType.Flow,
				SYMBOL_FLOW);
			m_FlowOutput.InputReference = flowOutputRef;
			Outputs.Add(m_FlowOutput);
		}

		public void RunAction()
		{
			Log(m_StringInput.GetString());
			Run(); // Call super to mark dirty and set error message
		}
	}
}
