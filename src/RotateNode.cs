/*
 * Rotates a scene object by an angle taken from a float input each time its flow input runs. The
 * rotation is either about an axis through the object's own pivot or about an axis through an
 * outside point. The object is found through ObjectManager from the id on the scene-object input,
 * and the scene-object output forwards that same id by calling the input each time it is read.
 * Both constructors go through MakeIO, and its Inputs and Outputs order is the order in which
 * saved entries are read.
 */
using System;
using UnityEngine;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes.IO;
using static WorldBuilder.Nodes.NodeFactory;
using static WorldBuilder.Nodes.IO.IOBase;

namespace WorldBuilder.Nodes
{
    public class RotateNode : NodeBase
    {
        private InputBase m_AngleFloat;
        private InputBase m_AxisInput;
        private InputBase m_ExteriorAxisInput;
        private InputBase m_ExtCenterPoint;
        private InputBase m_GameObjectInput;
        private GameObjectOutput m_GameObjectOutput;

        public override string NodeClassName => "Rotate(scene object)";

        public RotateNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(
                nodeInstanceGuid,
                Guid.NewGuid(), NodeTree.INVALID_GUID, // flow input id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // game object input id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // angle in id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // self axis id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // exterior axis id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // exterior center point id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // flow out id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID // game object out id & ref
            );
        }

        /// <summary>
        /// Reads six inputs and two outputs by index in MakeIO's order: flow, scene object, angle,
        /// self axis, exterior axis and exterior center, then flow out and scene object out.
        /// </summary>
        public RotateNode(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            MakeIO(
                nodeFileEntry.Identity,
                nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, // flow input id & ref
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, // game object input id & ref
                nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, // angle in id & ref
                nodeFileEntry.Inputs[3].Identity, nodeFileEntry.Inputs[3].ConnectionGuid, // self axis id & ref
                nodeFileEntry.Inputs[4].Identity, nodeFileEntry.Inputs[4].ConnectionGuid, // exterior axis id & ref
                nodeFileEntry.Inputs[5].Identity, nodeFileEntry.Inputs[5].ConnectionGuid, // exterior center point id & ref
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, // flow out id & ref
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid // game object out id & ref
            );
        }

        private void MakeIO(Guid nodeInstanceGuid,
            Guid flowInId, Guid flowInRef,
            Guid gameObjectInId, Guid gameObjectInRef,
            Guid angleId, Guid angleRef,
            Guid axisId, Guid axisRef,
            Guid extAxisId, Guid extAxisRef,
            Guid extCenterId, Guid extCenterRef,
            Guid flowOutId, Guid flowOutRef,
            Guid gameObjectOutId, Guid gameObjectOutRef)
        {
            var runInput = new InputBase(
                NodeTree,
                nodeInstanceGuid,
                flowInId,
                "",
                VarType.Flow,
                SYMBOL_FLOW);
            runInput.OutputReference = flowInRef;
            runInput.RunAction = RunAction;
            Inputs.Add(runInput);

            m_GameObjectInput = new InputBase(
                NodeTree,
                nodeInstanceGuid,
                gameObjectInId,
                "scene object",
                VarType.GameObject,
                SYMBOL_CIRCLE_FILLED);
            m_GameObjectInput.OutputReference = gameObjectInRef;
            Inputs.Add(m_GameObjectInput);

            m_AngleFloat = new InputBase(
                NodeTree,
                nodeInstanceGuid,
                angleId,
                "angle",
                VarType.Float,
                SYMBOL_CIRCLE_FILLED);
            m_AngleFloat.OutputReference = angleRef;
            // Int outputs may feed the angle as well; RunAction reads it through GetFloat.
            m_AngleFloat.CompatibleTypes = new() { VarType.Int };
            Inputs.Add(m_AngleFloat);

            m_AxisInput = new InputBase(
                NodeTree,
                nodeInstanceGuid,
                axisId,
                "self Axis(x,y,z,w)",
                VarType.Vector3,
                SYMBOL_CIRCLE_FILLED);
            m_AxisInput.OutputReference = axisRef;
            Inputs.Add(m_AxisInput);

            m_ExteriorAxisInput = new InputBase(
                NodeTree,
                nodeInstanceGuid,
                extAxisId,
                "ext. Axis(x,y,z)",
                VarType.Vector3,
                SYMBOL_CIRCLE_FILLED);
            m_ExteriorAxisInput.OutputReference = extAxisRef;
            Inputs.Add(m_ExteriorAxisInput);

            m_ExtCenterPoint = new InputBase(
                NodeTree,
                nodeInstanceGuid,
                extCenterId,
                "ext. position(x,y,z)",
                VarType.Vector3,
                SYMBOL_CIRCLE_FILLED);
            m_ExtCenterPoint.OutputReference = extCenterRef;
            Inputs.Add(m_ExtCenterPoint);

            var runOutput = new OutputBase(
                NodeTree,
                nodeInstanceGuid,
                flowOutId,
                "",
                VarType.Flow,
                SYMBOL_FLOW);
            Outputs.Add(runOutput);
            runOutput.InputReference = flowOutRef;

            m_GameObjectOutput = new GameObjectOutput(
                NodeTree,
                nodeInstanceGuid,
                gameObjectOutId,
                () => m_GameObjectInput.GetGameObjectId());
            m_GameObjectOutput.InputReference = gameObjectOutRef;
            m_GameObjectOutput.DisplayName = "scene object";
            Outputs.Add(m_GameObjectOutput);
        }

        public void RunAction()
        {
            m_GameObjectInput.GetGameObjectId(); // Trigger input refresh for pull param later
            // The transform is fetched before any check on the axis inputs, so an object lookup
            // happens on every run even when no rotation follows.
            var objectTransform = ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectInput.GetGameObjectId()).gameObject.transform;
            // Unity's Rotate and RotateAround take this angle in degrees.
            var angle = m_AngleFloat.GetFloat();

            // All three vectors are read even though at most one branch uses them.
            var selfAxis = m_AxisInput.GetVector3();
            var extAxis = m_ExteriorAxisInput.GetVector3();
            var extCenter = m_ExtCenterPoint.GetVector3();
            // A connected self axis wins even if both exterior inputs are also connected. With
            // Space.World the axis is read in world coordinates, so an angle of 90 about (0,1,0)
            // turns the object a quarter turn about the world up axis through its own pivot.
            if (m_AxisInput.HasValidConnection())
            {
                objectTransform.Rotate(selfAxis, angle, Space.World);
            }
            else if (m_ExteriorAxisInput.HasValidConnection() && m_ExtCenterPoint.HasValidConnection())
            {
                objectTransform.RotateAround(extCenter, extAxis, angle);
            }
            Run(); // Call super to mark dirty and set error message
        }
    }
}
