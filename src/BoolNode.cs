/*
 * Wraps one boolean as a graph variable whose connectors depend on its mode: a setter bit adds a
 * bool input, and a getter bit adds a bool output holding the stored value. Both constructors set
 * VariableMode before MakeIO, because MakeIO reads IsSetter and IsGetter to decide what to build.
 */
using System;
using UnityEngine.UIElements;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
  public class BoolNode : NodeBase
  {
    BoolOutput m_BoolOutput;
    InputBase m_BoolInput;

    public override string NodeClassName { get { return "Boolean"; } }

    /// <summary>
    /// With the default editable mode neither the setter nor the getter bit is set, so MakeIO adds
    /// no connector and v is not kept.
    /// </summary>
    public BoolNode(NodeTree nodeTree, System.Guid nodeInstanceGuid, bool v = true, VarMode varMode = VarMode.editable)
      : base(nodeTree, nodeInstanceGuid)
		{
      VariableMode = varMode;
      MakeIO(nodeInstanceGuid, v, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
    }

    public BoolNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
      : base(nodeTree, nodeFileEntry.Identity)
    {
      // The saved mode decides which slots are read: a getter's output and stored value, a
      // setter's input.
      VariableMode = nodeFileEntry.VarMode;
      MakeIO(nodeFileEntry.Identity, IsGetter ? nodeFile.BoolList[nodeFileEntry.Outputs[0].Identity] : false,
        IsSetter ? nodeFileEntry.Inputs[0].Identity : Guid.Empty, IsSetter ? nodeFileEntry.Inputs[0].ConnectionGuid : Guid.Empty,
        IsGetter ? nodeFileEntry.Outputs[0].Identity : Guid.Empty, IsGetter ? nodeFileEntry.Outputs[0].ConnectionGuid : Guid.Empty);
    }


    void MakeIO(Guid nodeInstanceGuid, bool boolValue,
                  Guid inputId, Guid inputRef,
                  Guid outputId, Guid outputRef)
    {
      if (IsSetter)
      {
        m_BoolInput = new InputBase(NodeTree, nodeInstanceGuid, inputId, "Boolean", NodeFactory.VarType.Bool, NodeBase.SYMBOL_CIRCLE_FILLED);
        m_BoolInput.OutputReference = inputRef;
        Inputs.Add(m_BoolInput);
      }
      if (IsGetter)
      {
        // The output's value is the boolValue passed to MakeIO, which the loading constructor
        // reads from the file's BoolList by this output's identity.
        m_BoolOutput = new BoolOutput(NodeTree, nodeInstanceGuid, outputId, null, true);
        m_BoolOutput.BoolValue = boolValue;
        m_BoolOutput.InputReference = outputRef;
        Outputs.Add(m_BoolOutput);
      }
    }
  }
}
