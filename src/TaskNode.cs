/*
 * Holds an ordered list of named tasks with done flags and a current task, and sends flow to the
 * output belonging to the current task. The list and current name are exposed to other nodes
 * through a TaskDescriptionOutput, and CompleteTaskNode changes them through SetNextTask and
 * SetCurrentTask. A loaded node rebuilds one extra flow output for each saved output after the
 * first. It restores the task list from JSON, clears every done flag and starts at the first task.
 * Task names are matched case-insensitively, and an empty current name stands for the first task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class TaskNode : NodeBase
    {
        public override string NodeClassName
        {
            get { return "Tasks"; }
        }

        /// <summary>
        /// Each entry links a task name to the flow output that runs while it is current.
        /// </summary>
        [Serializable]
        public class TaskEntry
        {
            public Guid OutputGuid;
            public string TaskName;
            public bool Done;
        }

        public class TaskDescription
        {
            public List<TaskEntry> TaskList = new List<TaskEntry>();
            /// <summary>
            /// Empty means no task has been chosen; FindTask treats it as the first entry when the
            /// list is not empty.
            /// </summary>
            public string CurrentTask = "";
        }

        private InputBase m_FlowInput = null;
        private OutputBase m_TaskEntryListOutput = null;
        private Dictionary<Guid, string> m_ConnectorList = new Dictionary<Guid, string>();
        private TaskDescription m_TaskDescription = new TaskDescription();

        /// <summary>
        /// Returns the live object, not a copy, so readers see later changes.
        /// </summary>
        public TaskDescription GetTaskDescription
        {
            get { return m_TaskDescription; }
        }

        public TaskNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            m_FlowInput = new InputBase(this.NodeTree, nodeInstanceGuid, Guid.NewGuid(), "",
                NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            m_FlowInput.RunAction = RunAction;
            Inputs.Add(m_FlowInput);

            // The getter closure returns the same TaskDescription instance on every read.
            m_TaskEntryListOutput = new TaskDescriptionOutput(this.NodeTree, nodeInstanceGuid, Guid.NewGuid()
                , ()=>{return GetTaskDescription;} );
            m_TaskEntryListOutput.DisplayName = "Task List";

            Outputs.Add(m_TaskEntryListOutput);
        }

        public TaskNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            m_FlowInput = new InputBase(NodeTree, nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, "",
                NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            m_FlowInput.OutputReference = nodeFileEntry.Inputs[0].ConnectionGuid;
            m_FlowInput.RunAction = RunAction;
            Inputs.Add(m_FlowInput);

            m_TaskEntryListOutput = new TaskDescriptionOutput(this.NodeTree, nodeFileEntry.Identity, 
                nodeFileEntry.Outputs[0].Identity, ()=>{return GetTaskDescription;} );
            m_TaskEntryListOutput.InputReference = nodeFileEntry.Outputs[0].ConnectionGuid;
            m_TaskEntryListOutput.DisplayName = "Task List";

            Outputs.Add(m_TaskEntryListOutput);
            
            this.Title = nodeFileEntry.Title;

            // Output 0 is the task list output; each later saved output becomes a per-task flow
            // output referenced by TaskEntry.OutputGuid.
            for( int i = 1; i < nodeFileEntry.Outputs.Count; i++)
            {
                OutputBase outputBase = new OutputBase(NodeTree, this.NodeInstanceGuid, nodeFileEntry.Outputs[i].Identity,
                "", NodeFactory.VarType.Flow, NodeBase.SYMBOL_CIRCLE_FILLED);
                outputBase.InputReference = nodeFileEntry.Outputs[i].ConnectionGuid;

                Outputs.Add(outputBase);
            }

            if ( nodeFileEntry.ExtraDataStringId == NodeTree.INVALID_GUID) 
                return;

            string jsonString = nodeFile.StringList[nodeFileEntry.ExtraDataStringId];

            // Done flags are reset after loading, so saved progress is not restored.
            m_TaskDescription.TaskList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TaskEntry>>(jsonString);
            foreach ( var task in m_TaskDescription.TaskList )
            {
                task.Done = false;
            }

            m_TaskDescription.CurrentTask = m_TaskDescription.TaskList.Count > 0 ? 
                m_TaskDescription.TaskList[0].TaskName : "";

            // With a non-empty list this marks the first task done and then immediately open
            // again, leaving it current; with an empty list CurrentTask stays "".
            SetCurrentTask(m_TaskDescription.CurrentTask);
        }

        /// <summary>
        /// Marks the current task done and moves to the first open task in list order; when all are
        /// done, every flag is cleared and the list loops back to the first task.
        /// </summary>
        public void SetNextTask()
        {
            if ( m_TaskDescription.TaskList.Count == 0)
            {
                m_TaskDescription.CurrentTask = "";
                return;
            }

            var task = FindTask(m_TaskDescription.CurrentTask);
            if ( task != null)
                task.Done = true;

            // Example: with tasks A, B and C, A current and B already done, A is marked done, the
            // loop skips B, and C becomes current.
            foreach( var t in m_TaskDescription.TaskList )
            {
                if ( t.Done == false )
                {
                    m_TaskDescription.CurrentTask = t.TaskName;
                    return;
                }
            }

            foreach (var t in m_TaskDescription.TaskList)
            {
                t.Done = false;
            }

            m_TaskDescription.CurrentTask = m_TaskDescription.TaskList[0].TaskName;
        }

        /// <summary>
        /// Indices outside the list are ignored and leave the current task unchanged.
        /// </summary>
        public void SetCurrentTask(int index)
        {
            if ( index >= 0 && index < m_TaskDescription.TaskList.Count)
            {
                SetCurrentTask(m_TaskDescription.TaskList[index].TaskName);
            }           
        }

        /// <summary>
        /// Marks the outgoing task done and the named one open. With an empty list the name is
        /// stored as given; a name not found in the list still marks the old task done but leaves
        /// CurrentTask unchanged.
        /// </summary>
        public void SetCurrentTask(string taskName)
        {
            if (m_TaskDescription.TaskList.Count == 0)
            {
                m_TaskDescription.CurrentTask = taskName;
                return;
            }

            var previousTask = FindTask(m_TaskDescription.CurrentTask);
            if (previousTask != null)
                previousTask.Done = true;

            var currentTask = FindTask(taskName);
            if ( currentTask != null)
            {
                currentTask.Done = false;
                m_TaskDescription.CurrentTask = taskName;
            }
        }

        private TaskEntry FindTask( string taskName)
        {
            // Null or empty names map to the first task, matching the empty CurrentTask used
            // before any task is chosen.
            if ( string.IsNullOrEmpty(taskName) && m_TaskDescription.TaskList.Count>0)
            { 
                return m_TaskDescription.TaskList[0];
            }
            // Both sides are lowercased, so "Find Key" and "find key" match the same entry; the
            // first match in list order wins.
            string lower = taskName.ToLower();
            foreach (var task in m_TaskDescription.TaskList)
            {
                if ( task.TaskName.ToLower() == lower)
                {
                    return task;
                }
            }
            return null;
        }
        
        public void RunAction()
        {
            // No flow is sent when the current name matches no entry.
            var task = FindTask(m_TaskDescription.CurrentTask);
            if (task == null)
                return;

            // The entry's output Guid selects which of this node's outputs leads on; the input
            // connected to it on the next node receives the flow.
            var output = FindOutput(task.OutputGuid);

            InputBase input = NodeTree.FindInput(output.InputReference);
            input?.ExcuteRunAction();
        }
    }
}
