/*
 * When flow arrives, advances or selects a task on the TaskNode wired to its task description
 * input, then continues flow. It finds that TaskNode by following the input's connection to a
 * TaskDescriptionOutput and looking up that output's owner in the tree. Two settings choose the
 * behaviour: with the go-next flag set it moves to the next open task, otherwise it jumps to a
 * stored index. The settings default to go-next and index 0, and are restored from a JSON
 * extra-data string when a saved entry has one.
 */
using System;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class CompleteTaskNode : NodeBase
    {
        public override string NodeClassName
        {
            get { return "Complete Task"; }
        }

        private InputBase m_FlowInput = null;
        private InputBase m_TaskDescriptionInput = null;
        private OutputBase m_FlowOutput = null;

        /// <summary>
        /// True means advance to the next task; false means jump to m_SelectedIndex.
        /// </summary>
        bool m_GoNextIsChecked;
        int m_SelectedIndex;

        public CompleteTaskNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            m_FlowInput = new InputBase(this.NodeTree, nodeInstanceGuid, Guid.NewGuid(), "",
                NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            m_FlowInput.OutputReference = NodeTree.INVALID_GUID;
            m_FlowInput.RunAction = RunAction;
            Inputs.Add(m_FlowInput);

            m_TaskDescriptionInput = new InputBase(this.NodeTree, nodeInstanceGuid, Guid.NewGuid(), "Task Entry List",
                NodeFactory.VarType.TaskDescription, NodeBase.SYMBOL_CIRCLE_FILLED);
            m_TaskDescriptionInput.OutputReference = NodeTree.INVALID_GUID;
            Inputs.Add(m_TaskDescriptionInput);

            m_FlowOutput = new OutputBase(this.NodeTree, nodeInstanceGuid, Guid.NewGuid(), "Task", NodeFactory.VarType.Flow,
                NodeBase.SYMBOL_FLOW);
            m_FlowOutput.InputReference = NodeTree.INVALID_GUID;
            Outputs.Add(m_FlowOutput);

            m_GoNextIsChecked = true;
        }

        public CompleteTaskNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            m_FlowInput = new InputBase(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity,
                "", NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            m_FlowInput.OutputReference = nodeFileEntry.Inputs[0].ConnectionGuid;
            m_FlowInput.RunAction = RunAction;
            Inputs.Add(m_FlowInput);

            m_TaskDescriptionInput = new InputBase(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Inputs[1].Identity,
                "Task", NodeFactory.VarType.TaskDescription, NodeBase.SYMBOL_CIRCLE_FILLED);
            m_TaskDescriptionInput.OutputReference = nodeFileEntry.Inputs[1].ConnectionGuid;
            Inputs.Add(m_TaskDescriptionInput);

            m_FlowOutput = new OutputBase(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Outputs[0].Identity,
                "", NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            m_FlowOutput.InputReference = nodeFileEntry.Outputs[0].ConnectionGuid;
            Outputs.Add(m_FlowOutput);

            // Without extra data, the node keeps the same defaults as a newly created one.
            if (nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID)
            {
                // The extra data is a JSON string in the file's string list, holding the
                // NextIsChecked and SelectedIndex fields.
                var data = Newtonsoft.Json.JsonConvert.DeserializeObject<TaskExtraData>(
                    nodeFile.StringList[nodeFileEntry.ExtraDataStringId]);

                m_GoNextIsChecked = data.NextIsChecked;
                m_SelectedIndex = data.SelectedIndex;
            }
            else
            {
                m_SelectedIndex = 0;
                m_GoNextIsChecked = true;
            }
        }

        /// <summary>
        /// Shape of the JSON extra data; the field names must match the stored keys.
        /// </summary>
        [Serializable]
        class TaskExtraData
        {
            public bool NextIsChecked;
            public int SelectedIndex;
        }

        public void RunAction()
        {
            // With no task description connected, flow simply passes through.
            if ( !m_TaskDescriptionInput.HasValidConnection() )
            {
                Run();
                return;
            }

            // The connection points at an output, and only a TaskDescriptionOutput leads to a task
            // node.
            var taskOutput = NodeTree.FindOutput(m_TaskDescriptionInput.OutputReference) as TaskDescriptionOutput;

            // If the connected output or its owner is not of the expected type, the node stops
            // here and flow does not continue.
            if ( taskOutput == null )
                return;

            TaskNode taskNode = NodeTree.FindNode(taskOutput.OwnerGuid) as TaskNode;
            if ( taskNode == null )
                return;

            // An out-of-range index is ignored by TaskNode and leaves its current task as it was.
            if ( m_GoNextIsChecked )
                taskNode.SetNextTask();
            else 
                taskNode.SetCurrentTask(m_SelectedIndex);

            // Flow continues only after the task change, so later nodes see the updated current
            // task.
            Run();
        }
    }
}
