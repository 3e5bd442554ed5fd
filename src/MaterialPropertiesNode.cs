/*
 * Defines a flow node that recolours the materials on a scene object. Entering flow runs
 * RunAction, which takes the colour from the colour input (white when unconnected) and resolves
 * the object through ObjectManager from the id on the scene object input. It applies the colour
 * and then passes flow to the next node. Inputs are created in the order flow, scene object,
 * colour, followed by the single flow output; the loading constructor reads the file entries by
 * index in that order.
 */
using Worldbuilder.Nodes.FileIO;
using UnityEngine;
using System;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Core.Components;

namespace WorldBuilder.Nodes
{
  /// <summary>
  /// This node is used to manipulat material properties of a scene obejct.
  /// </summary>
	public class MaterialPropertiesNode : NodeBase
	{
    /// <summary>
    /// Overwritten with the connected input's id on each run that has a scene object connection.
    /// </summary>
    private Guid m_GameObjectId;
    OutputBase m_FlowOutput;
    InputBase m_FlowInput;
    InputBase m_GameObjectInput;
    InputBase m_ColorInput;

    public override string NodeClassName { get { return "Set Material Properties"; } }

    public MaterialPropertiesNode( NodeTree nodeTree, Guid nodeInstanceGuid, Guid gameObjectId )
      : base( nodeTree, nodeInstanceGuid )
		{
      // Both constructors set the getter mode, so IsGetter is true for this node.
      VariableMode = VarMode.getter;
      m_GameObjectId = gameObjectId;
      MakeInputs(
        nodeInstanceGuid,
        Guid.NewGuid(), NodeTree.INVALID_GUID,
        Guid.NewGuid(), NodeTree.INVALID_GUID,
        Guid.NewGuid(), NodeTree.INVALID_GUID
        );
      MakeOutputs( nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID );
    }

    public MaterialPropertiesNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
             : base(nodeTree, nodeFileEntry.Identity)
		{
      VariableMode = VarMode.getter;
      if (Outputs != null && Outputs.Count > 0)
        m_GameObjectId = nodeFile.GameObjectReferenceList[Outputs[0].OutputGuid];
        else
          m_GameObjectId = NodeTree.INVALID_GUID;
          
              
      MakeInputs(
                    nodeFileEntry.Identity,
                    nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
                    nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
                    nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid
                    );

      MakeOutputs(
                    nodeFileEntry.Identity,
                    nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid
                    );
    }

    void MakeInputs(Guid ownerId,
                      Guid flowInput, Guid flowInputRef,
                      Guid gameObjectInputId, Guid gameObjectInputRef,
                      Guid colorInput, Guid ColorInputRef)
    {
      m_FlowInput = new InputBase(NodeTree, ownerId, flowInput, "", NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
      m_FlowInput.OutputReference = flowInputRef;
      m_FlowInput.RunAction = RunAction;
      Inputs.Add(m_FlowInput);

      m_GameObjectInput = new InputBase(NodeTree, ownerId, gameObjectInputId, "scene object", NodeFactory.VarType.GameObject, NodeBase.SYMBOL_CIRCLE_FILLED);
      m_GameObjectInput.OutputReference = gameObjectInputRef;
      Inputs.Add(m_GameObjectInput);

      m_ColorInput = new InputBase(NodeTree, ownerId, colorInput, "color", NodeFactory.VarType.Color, NodeBase.SYMBOL_CIRCLE_FILLED);
      // Vector3 and Vector4 outputs may also connect here, and they are read through GetColor like
      // a colour source.
      m_ColorInput.CompatibleTypes = new System.Collections.Generic.List<NodeFactory.VarType> { NodeFactory.VarType.Vector3, NodeFactory.VarType.Vector4 };
      m_ColorInput.OutputReference = ColorInputRef;
      Inputs.Add(m_ColorInput);
    }

    void MakeOutputs(Guid owner, Guid flowOutId, Guid flowOutRef)
    {
      m_FlowOutput = new OutputBase(NodeTree, owner, flowOutId, "", NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
      m_FlowOutput.InputReference = flowOutRef;
      Outputs.Add(m_FlowOutput);
    }

    /// <summary>
    /// The method will set the material color of the scene object from the MaterialPropertyNode  
    /// </summary>
    public void RunAction()
    {
      // Example: with no colour connected and a scene object connected, the object's materials
      // become white (1,1,1,1).
      Color sceneObjectColor = Color.white;;

      if (m_ColorInput.HasValidConnection())
        sceneObjectColor = m_ColorInput.GetColor();

      // Without a scene object connection nothing is recoloured, but flow still continues through
      // Run below.
      if (m_GameObjectInput.HasValidConnection())
      {
        // The resolved id is kept in the field, so it holds the last object looked up.
        m_GameObjectId = m_GameObjectInput.GetGameObjectId();

        GameObject go = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectId).gameObject;
        if (go != null)
        {
          SetMaterialColor(go, sceneObjectColor);
        }
      }
      Run();
    }

    /// <summary>
    /// Prefers the renderer held by VisualObjectData; only objects without that component fall back
    /// to the Renderer on the GameObject itself.
    /// </summary>
    void SetMaterialColor(GameObject go, Color color)
    {
      // Does the object have VisualObjectData?
      var visualData = go.GetComponent<VisualObjectData>();
      if (visualData != null)
      {
        // Renderer.materials gives this renderer its own material instances, so other objects
        // sharing the source material keep their colour.
        foreach (Material mat in visualData.Renderer.materials)
        {
          mat.color = color;
        }
      }
      // Otherwise, just grab the renderer...
      else
      {
        foreach (Material mat in go.GetComponent<Renderer>().materials)
        {
          mat.color = color;
        }
      }
    }
  }
}
