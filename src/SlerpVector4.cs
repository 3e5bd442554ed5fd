/*
 * Interpolates between two rotations given as four-component vectors each time the flow input
 * runs. It treats x, y, z and w as the matching quaternion parts and writes the blended rotation
 * back as a vector to the R output. The weight t is clamped to [0,1] before Quaternion.Slerp is
 * called, and the result lives in m_Result, which the output reads through a lambda. Both
 * constructors build the same six slots via MakeIO, and a saved entry must follow that order.
 */
using System;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using static WorldBuilder.Nodes.NodeFactory;
using static WorldBuilder.Nodes.IO.IOBase;

namespace WorldBuilder.Nodes
{
	public class SlerpVector4 : NodeBase
	{
		private InputBase m_AVector4;
		private InputBase m_BVector4;
		private InputBase m_Scalar;
		private Vector4Output m_ScaledOutput;

		/// <summary>
		/// The output reads (0,0,0,0) until RunAction has run once.
		/// </summary>
		private Vector4 m_Result = new Vector4();
		
        public override string NodeClassName => "Slerp(R1,R2,t)";

		public SlerpVector4(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
		{
		    MakeIO(
                nodeInstanceGuid,
                Guid.NewGuid(), NodeTree.INVALID_GUID, // flow input id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // a vector4 input id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // b vector4 input id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // scalar input id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // flow output id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID // result output id & ref
            );
		}

		/// <summary>
		/// Takes Inputs 0 to 3 as flow, R1, R2 and t, and Outputs 0 and 1 as flow and R; fewer
		/// entries make the indexing throw.
		/// </summary>
		public SlerpVector4(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
		{
			MakeIO(
				nodeFileEntry.Identity,
                nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, // flow input id & ref
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, // a vector4 input id & ref
                nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, // b vector4 input id & ref
                nodeFileEntry.Inputs[3].Identity, nodeFileEntry.Inputs[3].ConnectionGuid, // scalar input id & ref
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, // flow output id & ref
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid // result output id & ref
            );
		}

		private void MakeIO(Guid nodeInstanceGuid,
            Guid flowInputId, Guid flowInputRef,
            Guid aVectorId, Guid aVectorRef,
            Guid bVectorId, Guid bVectorRef,
            Guid scalarId, Guid scalarRef,
            Guid flowOutputId, Guid flowOutputRef,
            Guid resultOutputId, Guid resultOutputRef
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

			m_AVector4 = new InputBase(
				NodeTree,
				nodeInstanceGuid,
				aVectorId,
				"R1",
				VarType.Vector4,
				SYMBOL_CIRCLE_FILLED);
			m_AVector4.OutputReference = aVectorRef;
			Inputs.Add(m_AVector4);

			m_BVector4 = new InputBase(
				NodeTree,
				nodeInstanceGuid,
				bVectorId,
				"R2",
				VarType.Vector4,
				SYMBOL_CIRCLE_FILLED);
			m_BVector4.OutputReference = bVectorRef;
			Inputs.Add(m_BVector4);			

			m_Scalar = new InputBase(
				NodeTree,
				nodeInstanceGuid,
				scalarId,
				"t",
				VarType.Float,
				SYMBOL_CIRCLE_FILLED);
			m_Scalar.OutputReference = scalarRef;
			Inputs.Add(m_Scalar);

			var flowOutput = new OutputBase(
				NodeTree,
				nodeInstanceGuid,
				flowOutputId,
				"",
				VarType.Flow,
				SYMBOL_FLOW);
			flowOutput.InputReference = flowOutputRef;
			Outputs.Add(flowOutput);

			m_ScaledOutput = new Vector4Output(
				NodeTree,
				nodeInstanceGuid,
				resultOutputId,
				() => m_Result,
				false);
			m_ScaledOutput.InputReference = resultOutputRef;
			m_ScaledOutput.DisplayName = "R";		
			Outputs.Add(m_ScaledOutput);
		}

		public void RunAction()
		{
			var aVector = m_AVector4.GetVector4();
			var bVector = m_BVector4.GetVector4();

			// Components are copied one to one, so (0,0,0,1) is the identity rotation and
			// (0,0,1,0) is a half turn about z.
			var aQ = new Quaternion(aVector.x, aVector.y, aVector.z, aVector.w);
			var bQ = new Quaternion(bVector.x, bVector.y, bVector.z, bVector.w);

			// Clamping keeps t inside [0,1], so 1.5 gives the R2 rotation and -0.2 gives R1.
			float scalar = Math.Clamp(m_Scalar.GetFloat(), 0, 1);
			// For example, R1 = (0,0,0,1), R2 = (0,0,1,0) and t = 0.5 give about
			// (0,0,0.7071,0.7071), a quarter turn about z.
			var q = Quaternion.Slerp(aQ, bQ, scalar);
			m_Result = new Vector4(q.x, q.y, q.z, q.w);

			// m_Result is set first, so from here on the output reads this run's rotation.
			Run(); // Call super to mark dirty and set error message
		}
	}
}
