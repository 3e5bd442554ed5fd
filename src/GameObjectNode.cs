/*
 * Exposes a scene object as a node. The outputs publish its id, world and local transform values
 * and visibility through lambdas that read m_Transform and m_VisibilityData on demand. In setter
 * modes, a flow arriving at the flow input makes RunAction apply each connected input to the
 * object and then continue the flow. A connected object input first switches the node to that
 * object, so later reads and writes use it. Both constructors create the inputs, then the outputs,
 * eight of each in a fixed order that the load constructor reads back by index.
 */
using System;
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class GameObjectNode : NodeBase
    {
        // Fields
        private Guid m_GameObjectId;
        // The transform and visibility the outputs read; RunAction replaces them when it switches
        // to another object.
        private Transform m_Transform;
        private VisibilityData m_VisibilityData;

        private OutputBase m_FlowOutput;
        private GameObjectOutput m_GameObjectOutput;
        private Vector3Output m_PositionOutput;
        private Vector4Output m_RotationOutput;
        private Vector3Output m_ScaleOutput;
        private Vector3Output m_LocalPositionOutput;
        private Vector4Output m_LocalRotationOutput;
        private BoolOutput m_VisiblityOutput;

        /// <summary>
        /// These are created only when IsSetter holds; otherwise they stay null and the node has no
        /// inputs.
        /// </summary>
        private InputBase m_FlowInput;
        private InputBase m_GameObjectInput;
        private InputBase m_PositionInput;
        private InputBase m_RotationInput;
        private InputBase m_ScaleInput;
        private InputBase m_LocalPositionInput;
        private InputBase m_LocalRotationInput;
        private InputBase m_VisibilityInput;

        // Properties
        public override string NodeClassName => "Scene Object";

        // Methods
        public GameObjectNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // The mode must be set before MakeInputs, which uses IsSetter to decide whether any
            // inputs exist.
            VariableMode = nodeFileEntry.VarMode;
            // MakeOutputs later overwrites this saved title with the object's current name.
            Title = nodeFileEntry.Title;

            // Inputs[0] through [7] are indexed no matter the mode, so every entry must store
            // eight inputs, even though their ids are used only when IsSetter holds.
            MakeInputs( nodeFileEntry.Identity,
                        nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
                        nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
                        nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid,
                        nodeFileEntry.Inputs[3].Identity, nodeFileEntry.Inputs[3].ConnectionGuid,
                        nodeFileEntry.Inputs[4].Identity, nodeFileEntry.Inputs[4].ConnectionGuid,
                        nodeFileEntry.Inputs[5].Identity, nodeFileEntry.Inputs[5].ConnectionGuid,
                        nodeFileEntry.Inputs[6].Identity, nodeFileEntry.Inputs[6].ConnectionGuid,
                        nodeFileEntry.Inputs[7].Identity, nodeFileEntry.Inputs[7].ConnectionGuid);

            // The saved object is found in GameObjectReferenceList under the object output's id
            // (Outputs[1]), so that pin id also serves as the key for the stored object.
            MakeOutputs(nodeFileEntry.Identity, nodeFile.GameObjectReferenceList[nodeFileEntry.Outputs[1].Identity],
                        nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                        nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid,
                        nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid,
                        nodeFileEntry.Outputs[3].Identity, nodeFileEntry.Outputs[3].ConnectionGuid,
                        nodeFileEntry.Outputs[4].Identity, nodeFileEntry.Outputs[4].ConnectionGuid,
                        nodeFileEntry.Outputs[5].Identity, nodeFileEntry.Outputs[5].ConnectionGuid,
                        nodeFileEntry.Outputs[6].Identity, nodeFileEntry.Outputs[6].ConnectionGuid,
                        nodeFileEntry.Outputs[7].Identity, nodeFileEntry.Outputs[7].ConnectionGuid);
        }

        /// <summary>
        /// varMode defaults to getter; a fresh node takes its object from gameObjectId, and every
        /// pin gets a new id with no link.
        /// </summary>
        public GameObjectNode(NodeTree nodeTree, System.Guid nodeInstanceGuid, System.Guid gameObjectId, VarMode varMode = VarMode.getter)
            : base(nodeTree, nodeInstanceGuid)
        {
            VariableMode = varMode;

            // Fresh input ids are drawn even when IsSetter is false, and MakeInputs then ignores
            // them.
            MakeInputs( nodeInstanceGuid,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID);

            MakeOutputs(nodeInstanceGuid, gameObjectId,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                        System.Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        private void MakeOutputs(   System.Guid nodeInstanceGuid, System.Guid gameObjectId,
                                    System.Guid flowOutId, System.Guid flowOutRef,
                                    System.Guid goOutId, System.Guid goOutRef,
                                    System.Guid posOutId, System.Guid posOutRef,
                                    System.Guid rotOutId, System.Guid rotOutRef,
                                    System.Guid scaleOutId, System.Guid scaleOutRef,
                                    System.Guid localPosId, System.Guid localPosRef,
                                    System.Guid localRotId, System.Guid localRotRef,
                                    System.Guid visibilityId, System.Guid visibilityRef )
        {
            // Stored first, so the object output's lambda and RunAction both work from this id.
            m_GameObjectId = gameObjectId;

            // Logic
            GameObject go = ObjectManager.Instance.GetObjectIdentifierData(gameObjectId).gameObject;
            // m_Transform is captured once here, and the position, rotation and scale lambdas read
            // it at every call, so they follow any later switch made by RunAction.
            m_Transform = (go != null) ? go.transform : null;
            m_VisibilityData = go.GetComponent<VisibilityData>();

            // Title
            Title = go.name;

            // Flow out
            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            // Each InputReference holds the saved link, or INVALID_GUID on a fresh node.
            m_FlowOutput.InputReference = flowOutRef;

            // Object output
            m_GameObjectOutput = new GameObjectOutput(NodeTree, nodeInstanceGuid, goOutId, () => {return m_GameObjectId;});
            m_GameObjectOutput.InputReference = goOutRef;

            // Position output
            m_PositionOutput = new Vector3Output(NodeTree, nodeInstanceGuid, posOutId, ()=> { return m_Transform.position; }, false);
            m_PositionOutput.InputReference = posOutRef;

            // Rotation output
            m_RotationOutput = new Vector4Output(NodeTree, nodeInstanceGuid, rotOutId, () => { return new Vector4(m_Transform.rotation.x, m_Transform.rotation.y, m_Transform.rotation.z, m_Transform.rotation.w); }, false);
            m_RotationOutput.InputReference = rotOutRef;

            // Scale output
            m_ScaleOutput = new Vector3Output(NodeTree, nodeInstanceGuid, scaleOutId, () => { return m_Transform.localScale; }, false);
            // Scale is read from localScale, the object's scale relative to its parent, which is
            // the same property the scale input writes.
            m_ScaleOutput.InputReference = scaleOutRef;

            // Local position output
            m_LocalPositionOutput = new Vector3Output(NodeTree, nodeInstanceGuid, localPosId, () => { return m_Transform.localPosition; }, false);
            m_LocalPositionOutput.InputReference = localPosRef;

            // Local rotation output
            m_LocalRotationOutput = new Vector4Output(NodeTree, nodeInstanceGuid, localRotId, () => { return new Vector4(m_Transform.localRotation.x, m_Transform.localRotation.y, m_Transform.localRotation.z, m_Transform.localRotation.w); }, false);
            m_LocalRotationOutput.InputReference = localRotRef;

            // Visibility output
            m_VisiblityOutput = new BoolOutput(NodeTree, nodeInstanceGuid, visibilityId, ()=> { return m_VisibilityData.IsVisible; }, false);
            // Visibility reads IsVisible from the VisibilityData component captured above.
            m_VisiblityOutput.InputReference = visibilityRef;

            // Display names
            m_GameObjectOutput.DisplayName = "scene object";
            m_PositionOutput.DisplayName = "position";
            m_RotationOutput.DisplayName = "rotation";
            m_ScaleOutput.DisplayName = "scale";
            m_LocalPositionOutput.DisplayName = "relative position";
            m_LocalRotationOutput.DisplayName = "relative rotation";
            m_VisiblityOutput.DisplayName = "visibility";

            // Add outputs to node
            Outputs.Add(m_FlowOutput);
            // The add order fixes each output's index, which the load constructor depends on; in
            // particular Outputs[1] must remain the object output.
            Outputs.Add(m_GameObjectOutput);
            Outputs.Add(m_PositionOutput);
            Outputs.Add(m_RotationOutput);
            Outputs.Add(m_ScaleOutput);
            Outputs.Add(m_LocalPositionOutput);
            Outputs.Add(m_LocalRotationOutput);
            Outputs.Add(m_VisiblityOutput);
        }

        private void MakeInputs(    System.Guid nodeInstanceGuid,
                                    System.Guid flowId, System.Guid flowRef,
                                    System.Guid goId, System.Guid goRef,
                                    System.Guid posId, System.Guid posRef,
                                    System.Guid rotId, System.Guid rotRef,
                                    System.Guid scaleId, System.Guid scaleRef,
                                    System.Guid localPosId, System.Guid localPosRef,
                                    System.Guid localRotId, System.Guid localRotRef,
                                    System.Guid visibilityId, System.Guid visibilityRef)
        {
            // The flow input is the only place in this code that wires RunAction, so a node
            // outside setter modes has no way to receive flow here.
            if (IsSetter)
            {
                m_FlowInput = new InputBase(NodeTree, nodeInstanceGuid, flowId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                m_FlowInput.RunAction = RunAction;
                m_FlowInput.OutputReference = flowRef;

                // Labels stay empty when IsGetter also holds; otherwise each input shows its own
                // name.
                m_GameObjectInput = new InputBase(NodeTree, nodeInstanceGuid, goId, (IsGetter == true) ? "" : "scene object", NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
                m_GameObjectInput.OutputReference = goRef;

                m_PositionInput = new InputBase(NodeTree, nodeInstanceGuid, posId, (IsGetter == true) ? "" : "position", NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
                m_PositionInput.OutputReference = posRef;

                m_RotationInput = new InputBase(NodeTree, nodeInstanceGuid, rotId, (IsGetter == true) ? "" : "rotation", NodeFactory.VarType.Vector4, SYMBOL_CIRCLE_FILLED);
                m_RotationInput.OutputReference = rotRef;

                m_ScaleInput = new InputBase(NodeTree, nodeInstanceGuid, scaleId, (IsGetter == true) ? "" : "scale", NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
                m_ScaleInput.OutputReference = scaleRef;

                m_LocalPositionInput = new InputBase(NodeTree, nodeInstanceGuid, localPosId, (IsGetter == true) ? "" : "relative position", NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
                m_LocalPositionInput.OutputReference = localPosRef;

                m_LocalRotationInput = new InputBase(NodeTree, nodeInstanceGuid, localRotId, (IsGetter == true) ? "" : "relative rotation", NodeFactory.VarType.Vector4, SYMBOL_CIRCLE_FILLED);
                m_LocalRotationInput.OutputReference = localRotRef;

                m_VisibilityInput = new InputBase(NodeTree, nodeInstanceGuid, visibilityId, (IsGetter == true) ? "" : "visibility", NodeFactory.VarType.Bool, SYMBOL_CIRCLE_FILLED);
                m_VisibilityInput.OutputReference = visibilityRef;

                // Add inputs to node
                Inputs.Add(m_FlowInput);
                // Same order as the outputs, matching the file entry's Inputs[0] through [7].
                Inputs.Add(m_GameObjectInput);
                Inputs.Add(m_PositionInput);
                Inputs.Add(m_RotationInput);
                Inputs.Add(m_ScaleInput);
                Inputs.Add(m_LocalPositionInput);
                Inputs.Add(m_LocalRotationInput);
                Inputs.Add(m_VisibilityInput);
            }
        }

        public void RunAction()
        {
            // Resolved before any switch, so when the object input is unconnected the writes go to
            // the current object.
            GameObject go = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectId).gameObject;

            if (IsSetter)
            {
                // Each write is gated by HasValidConnection, so an unconnected input leaves its
                // property unchanged, and a node with no connected inputs only runs the flow.
                if (m_GameObjectInput.HasValidConnection() == true)
                {
                    // GameObjectValue gives an id, which is resolved again through ObjectManager
                    // to reach the new object.
                    GameObjectOutput goOutput = NodeTree.FindOutput(m_GameObjectInput.OutputReference) as GameObjectOutput;
                    m_GameObjectId = goOutput.GameObjectValue;
                    go = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectId).gameObject;
                    // The title follows the new object too, and all of this happens before the
                    // writes below, so this same run already writes to the new object.
                    Title = go.name;
                    m_Transform = go.transform;
                    m_VisibilityData = go.GetComponent<VisibilityData>();
                }

                // Writes run in a fixed order: position, rotation, scale, local position, local
                // rotation, visibility. A later local write therefore overrides an earlier world
                // write; with both position inputs connected, localPosition wins.
                if (m_PositionInput.HasValidConnection() == true)
                {
                    Vector3Output vector3Output = NodeTree.FindOutput(m_PositionInput.OutputReference) as Vector3Output;
                    // go is the object resolved at the top, or the new one after a switch.
                    go.transform.position = vector3Output.Vector3Value;
                }

                if (m_RotationInput.HasValidConnection() == true)
                {
                    Vector4Output vector4Output = NodeTree.FindOutput(m_RotationInput.OutputReference) as Vector4Output;
                    // The Vector4's x, y, z, w go straight into the Quaternion without
                    // normalising, in the same order the rotation outputs pack them, so (0,0,0,1)
                    // gives the identity rotation.
                    go.transform.rotation = new Quaternion(vector4Output.Vector4Value.x, vector4Output.Vector4Value.y, vector4Output.Vector4Value.z, vector4Output.Vector4Value.w);
                }

                if (m_ScaleInput.HasValidConnection() == true)
                {
                    Vector3Output vector3Output = NodeTree.FindOutput(m_ScaleInput.OutputReference) as Vector3Output;
                    // Scale is written to localScale, not to a world scale.
                    go.transform.localScale = vector3Output.Vector3Value;
                }

                if (m_LocalPositionInput.HasValidConnection() == true)
                {
                    Vector3Output vector3Output = NodeTree.FindOutput(m_LocalPositionInput.OutputReference) as Vector3Output;
                    go.transform.localPosition = vector3Output.Vector3Value;
                }

                if (m_LocalRotationInput.HasValidConnection() == true)
                {
                    Vector4Output vector4Output = NodeTree.FindOutput(m_LocalRotationInput.OutputReference) as Vector4Output;
                    go.transform.localRotation = new Quaternion(vector4Output.Vector4Value.x, vector4Output.Vector4Value.y, vector4Output.Vector4Value.z, vector4Output.Vector4Value.w);
                }

                if (m_VisibilityInput.HasValidConnection() == true)
                {
                    BoolOutput boolOutput = NodeTree.FindOutput(m_VisibilityInput.OutputReference) as BoolOutput;
                    // The component is fetched from go again at this point rather than taken from
                    // m_VisibilityData.
                    go.GetComponent<VisibilityData>().ChangeVisibility(boolOutput.BoolValue);
                }
            }

            // Run fires after all the writes, so nodes further along the flow see the updated
            // object; outside setter modes it is the only step.
            Run();
        }
    }
}
