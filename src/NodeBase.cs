/*
 * Provides the shared base for graph nodes. Each node belongs to a NodeTree and owns its lists of
 * input and output connectors, a mode made of VarMode flags, and UI element fields. The tree
 * collects every node's connectors into guid-keyed maps through CompileIO. Run and
 * FindNextRunInput then follow the first flow output's reference through those maps to execute the
 * next node's run action. DestroyNode unlinks connectors at both ends and from the tree maps
 * before removing the node's UI box and its tree entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UIElements;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
  public abstract class NodeBase
  {
    public const string SYMBOL_FLOW = "connector_symbol_flow";
    public const string SYMBOL_CIRCLE = "connector_symbol_circle";
    public const string SYMBOL_CIRCLE_FILLED = "connector_symbol_filled_circle";

    public const string CLASS_NODE = "node";
    public const string CLASS_TITLE = "node-title-text-field";
    public const string TITLE_NAME = "Title";
    public const string TITLE_TEXT = "Titletext";
    public const string CLASS_CONTENT_BOX = "contentbox";
    public const string CLASS_INPUTS = "inputs";
    public const string CLASS_CENTER = "center";
    public const string CLASS_OUTPUTS = "outputs";
    public const string CLASS_INPUTCONNECTOR = "inputconnector";
    public const string CLASS_INPUTCONNECTOR_LABEL = "inputconnector_label";
    public const string CLASS_INPUTCONNECTOR_SYMBOL = "inputconnector_symbol";
    public const string CLASS_NODE_SELECTED = "node_selected";

    protected string m_Description;
    public abstract string NodeClassName { get; }
    public System.Guid NodeInstanceGuid { get; protected set; }

    protected bool m_Selected;
    Guid m_GroupGuid;
    public Guid GroupGuid { set { m_GroupGuid = value; } }

    public List<InputBase> Inputs { get; protected set; }
    public List<OutputBase> Outputs { get; protected set; }

    public VarMode VariableMode { get; set; }
    /// <summary>
    /// Each test checks a single bit, so combined modes report several roles at once: exportInput
    /// and exportOutput are both setter and getter, and literal shares bit 3 with getter, so
    /// IsGetter is true for literal.
    /// </summary>
    public bool IsSetter { get { return (VariableMode & VarMode.setter) != 0; } }
    public bool IsGetter { get { return (VariableMode & VarMode.getter) != 0; } }
    public bool IsEditable { get { return (VariableMode & VarMode.editable) != 0; } }

    [Flags]
    public enum VarMode
    {
      notAVariable = 0,
      editable = 1 << 1,
      setter = 1 << 2,
      getter = 1 << 3,
      exportInput = setter | getter | (1 << 4),
      exportOutput = setter | getter | (1 << 5),
      literal = editable | (1 << 3)
    }

    protected VisualElement m_NodeBox;
    protected TextField m_TitleTextField;
    protected VisualElement m_ContentBox;
    protected VisualElement m_InputBox;
    protected VisualElement m_OutputBox;
    protected VisualElement m_TitleInputField;
    protected string m_Title;
    public string Title
    {
      set
      {
        m_Title = value;
        if (m_TitleTextField != null)
          m_TitleTextField.label = value;
      }
    }

    NodeTree m_NodeTree;
    public NodeTree NodeTree { get { return m_NodeTree; } }

		public NodeBase( NodeTree nodeTree, Guid nodeInstanceGuid )
		{
      m_NodeTree = nodeTree;
			NodeInstanceGuid = nodeInstanceGuid;
      Inputs = new List<InputBase>();
      Outputs = new List<OutputBase>();
      // NodeClassName is read through the derived override while the base constructor runs; the
      // overrides shown return a constant, so the title is ready before derived fields exist.
      Title = NodeClassName;
      GroupGuid = NodeTree.INVALID_GUID; // nothing set.
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if a connector guid is already in the map, so
    /// connector ids must be unique across the whole tree.
    /// </summary>
    public void CompileIO(Dictionary<Guid, InputBase> inputList, Dictionary<Guid, OutputBase> outputList)
    {
      foreach (InputBase input in Inputs)
      {
        inputList.Add(input.InputGuid, input);
      }
      foreach (OutputBase output in Outputs)
      {
        outputList.Add(output.OutputGuid, output);
      }
    }

    protected void RemoveNode()
    {
      if (m_NodeBox != null)
      {
        m_NodeBox.parent.Remove(m_NodeBox);
      }
      //remove node bundle
      Dictionary<Guid, NodeBase> currNodeList = NodeTree.NodeList;
      if (currNodeList.ContainsKey(NodeInstanceGuid))
        currNodeList.Remove(NodeInstanceGuid);
    }

    public virtual void DestroyNode()
    {
      // Clean up the connections.
      DisconnectInputs();
      // Unlinking runs before RemoveNode, while the tree maps still hold the other nodes'
      // connectors used to clear their references.
      DisconnectOutputs();
      RemoveNode();
    }

    protected void DisconnectInputs()
    {
      foreach (InputBase a_Input in Inputs)
      {
        // Every connector leaves the tree's Inputs and Outputs maps; only connected ones clear the
        // other end.
        NodeTree.Inputs.Remove(a_Input.InputGuid);
        // Unconnected inputs hold INVALID_GUID and are only dropped from the map.
        if (a_Input.OutputReference == NodeTree.INVALID_GUID)
          continue;

        OutputBase output = NodeTree.FindOutput(a_Input.OutputReference);
        if (output != null)
          output.InputReference = NodeTree.INVALID_GUID;
      }
    }
    protected void DisconnectOutputs()
    {
      foreach (OutputBase an_Output in Outputs)
      {
        NodeTree.Outputs.Remove(an_Output.OutputGuid);
        if (an_Output.InputReference == NodeTree.INVALID_GUID)
          continue;

        InputBase input = NodeTree.FindInput(an_Output.InputReference);
        if (input != null)
          input.OutputReference = NodeTree.INVALID_GUID;
      }
    }

    /// <summary>
    /// Will find and excute next node's run.
    /// </summary>
    public void Run()
    {
      InputBase inputBase = FindNextRunInput();
      if (inputBase != null)
      {
        inputBase.ExcuteRunAction();
      }
    }

    /// <summary>
    /// Will Find the next run for this instance.
    /// </summary>
    /// <returns></returns>
    public InputBase FindNextRunInput()
    {
      var outputs = FindOutputsOfType(NodeFactory.VarType.Flow);
      if (outputs.Count > 0)
      {
        // Only the first flow output, in the order outputs were added, is followed; any later flow
        // outputs never run.
        OutputBase outputBase = outputs[0];
        if (outputBase.InputReference != NodeTree.INVALID_GUID)
        {
          // Uses the indexer, which throws KeyNotFoundException if the referenced input is missing
          // from the compiled map, so CompileIO must have run after the link was made.
          return NodeTree.Inputs[outputBase.InputReference];
        }
      }
      return null;
    }

    /// <summary>
    /// Finds one output with this guid.
    /// </summary>
    /// <param name="outputGuid"></param>
    /// <returns></returns>
    public OutputBase FindOutput(Guid outputGuid)
    {
      // Searches only this node's own outputs, unlike NodeTree.FindOutput, which uses the compiled
      // map of all nodes.
      foreach (var output in Outputs)
      {
        if (output.OutputGuid == outputGuid)
          return output;
      }
      return null;
    }

    /// <summary>
    /// Find Outputs of this certain type.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<OutputBase> FindOutputsOfType(NodeFactory.VarType type)
    {
      // Returns a new list, empty when no output has that type.
      List<OutputBase> list = new List<OutputBase>();
      foreach (var output in Outputs)
      {
        if (output.Type == type)
        {
          list.Add(output);
        }
      }
      return list;
    }
  }
}
