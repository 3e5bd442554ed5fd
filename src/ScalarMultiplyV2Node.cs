/*
 * Multiplies a 2D vector input by a float input each time the flow input runs and stores the
 * product in m_Result, which the result output reads through a lambda. Both constructors build the
 * same five slots through MakeIO, so the slot order there is the order in which a saved entry must
 * list them.
 */
using System;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using static WorldBuilder.Nodes.NodeFactory;
using static WorldBuilder.Nodes.IO.IOBase;

namespace WorldBuilder.Nodes
{
	public class ScalarMultiplyV2Node : NodeBase
	{
		private InputBase m_ScalarFloat;
		private InputBase m_Vector2;
		private Vector2Output m_Vector2Output;

		/// <summary>
		/// Starts at (0,0), so the result output yields zero until RunAction has run at least once.
		/// </summary>
		private Vector2 m_Result = new Vector2();

		public override string NodeClassName => "x*(x,y)";

		public ScalarMultiplyV2Node(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
		{
			MakeIO(
				nodeInstanceGuid,
                Guid.NewGuid(), NodeTree.INVALID_GUID,  // Flow input Guids
                Guid.NewGuid(), NodeTree.INVALID_GUID,  // Scalar input Guids
                Guid.NewGuid(), NodeTree.INVALID_GUID,  // Vector input Guids
                Guid.NewGuid(), NodeTree.INVALID_GUID,  // Flow output Guids
                Guid.NewGuid(), NodeTree.INVALID_GUID   // Vector output Guids
            );
		}

		/// <summary>
		/// Indexes Inputs 0 to 2 as flow, scalar and vector, and Outputs 0 and 1 as flow and
		/// result; an entry with fewer slots makes the indexing throw.
		/// </summary>
		public ScalarMultiplyV2Node(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
		{
			MakeIO(
				nodeFileEntry.Identity,
			    nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, // Flow input Guids
		        nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, // Scalar input Guids
		        nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, // Vector input Guids
		        nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, // Flow output Guids
		        nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid // Vector output Guids
			);
		}

        private void MakeIO(
			Guid nodeInstanceGuid,
            Guid flowInputId, Guid flowInputRef,    // Flow
            Guid scalarInputId, Guid scalarInputRef,      // Scalar
            Guid vectorInputId, Guid vectorInputRef,      // Vector input Guids
            Guid flowOutputId, Guid flowOutputRef,  // Flow out
            Guid vectorOutputId, Guid vectorOutputRef     // Vector output Guids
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
			flowInput.RunAction = RunAction;
			Inputs.Add(flowInput);

			m_ScalarFloat = new InputBase(
				NodeTree,
				nodeInstanceGuid,
				scalarInputId,
				"x",
				VarType.Float,
				SYMBOL_CIRCLE_FILLED);
			m_ScalarFloat.OutputReference = scalarInputRef;
			m_ScalarFloat.CompatibleTypes = new() {VarType.Int};
			Inputs.Add(m_ScalarFloat);

			m_Vector2 = new InputBase(
				NodeTree,
				nodeInstanceGuid,
				vectorInputId,
				"(x,y)",
				VarType.Vector2,
				SYMBOL_CIRCLE_FILLED);
			m_Vector2.OutputReference = vectorInputRef;
			Inputs.Add(m_Vector2);

			var flowOutput = new OutputBase(
				NodeTree,
				nodeInstanceGuid,
				flowOutputId,
				"",
				VarType.Flow,
				SYMBOL_FLOW);
			flowOutput.InputReference = flowOutputRef;
			Outputs.Add(flowOutput);

			m_Vector2Output = new Vector2Output(
				NodeTree,
				nodeInstanceGuid,
				vectorOutputId,
				() => m_Result,
				false);
			m_Vector2Output.DisplayName = "result";
			m_Vector2Output.InputReference = vectorOutputRef;
			Outputs.Add(m_Vector2Output);
		}

		public void RunAction()
		{
			float scalar = m_ScalarFloat.GetFloat();
			var vector = m_Vector2.GetVector2();
			// Each component is scaled, so 3 and (1,-2) give (3,-6).
			m_Result = scalar * vector;

			// m_Result is assigned first, so any read of the output during or after Run() sees
			// this run's product.
			Run(); // Call super to mark dirty and set error message
		}
    }
}
