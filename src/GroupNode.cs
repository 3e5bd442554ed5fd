/*
 * Defines a node that builds no inputs or outputs of its own, and both constructors set its
 * variable mode to editable.
 */
using System;
using System.Collections.Generic;
using WorldBuilder.Nodes.IO;
using static WorldBuilder.Nodes.NodeFactory;

namespace WorldBuilder.Nodes
{
	public class GroupNode : NodeBase
	{
		private Dictionary<Guid, InputBase> m_InputReferences = new();
		private Dictionary<Guid, OutputBase> m_OutputReferences = new();

		public override string NodeClassName => "Group";

		public GroupNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
		{
			// Both constructors set this the same way, so in this respect a group loaded from a
			// file behaves like a new one.
			VariableMode = VarMode.editable;
		}

		public GroupNode(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
		{
			VariableMode = VarMode.editable;
		}
	}
}
