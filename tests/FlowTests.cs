/*
 * Tests for the nodes that steer flow: If, Import/Export, Tasks with Complete Task, Delay and
 * Timer. Each test builds a saved graph through Graph. The node under test takes its flow from an
 * Update node, and Debug nodes log a fixed text when flow reaches them. The graph is then loaded
 * and run for some frames. Most assertions compare the log lines in order, so they fix both which
 * branch ran and the order across frames. Timer is read through its float output instead.
 */
using System;
using Newtonsoft.Json;
using Worldbuilder.Nodes.FileIO;
using Xunit;

namespace WorldBuilder.Nodes.Tests
{
    public class FlowTests
    {
        /// <summary>
        /// An Import/Export node passing flow between an If and a Debug node.
        /// </summary>
        static Graph IfThroughImportExport(out NodeFileEntry branch, out NodeFileEntry port)
        {
            var graph = new Graph();
            // An Update node drives the If's flow input 0. A true literal on input 1 sends flow
            // out of output 0.
            branch = graph.Add("If", 2, 2);
            graph.Update(branch);
            graph.Wire(graph.Bool(true), 0, branch, 1);
            port = graph.Add("Import/Export", 1, 1);
            // The Import/Export node's connector names are kept in the file's string table under
            // each connector's own Guid.
            graph.File.StringList[port.Inputs[0].Identity] = "in";
            graph.File.StringList[port.Outputs[0].Identity] = "out";
            var debug = graph.Add("Debug", 2, 1);
            graph.Wire(branch, 0, port, 0);
            graph.Wire(port, 0, debug, 0);
            graph.Wire(graph.Text("through"), 0, debug, 1);
            return graph;
        }

        /// <summary>
        /// A Debug node's input 0 takes flow and input 1 the text to log. The caller wires the
        /// flow, so one helper serves any branch.
        /// </summary>
        static NodeFileEntry Debug(Graph graph, string text)
        {
            var debug = graph.Add("Debug", 2, 1);
            graph.Wire(graph.Text(text), 0, debug, 1);
            return debug;
        }

        [Fact]
        public void UpdateGivesTheFrameTime()
        {
            var graph = new Graph();
            var update = graph.Add("Update", 0, 2);
            var debug = graph.Add("Debug", 2, 1);
            graph.Wire(update, 0, debug, 0);
            graph.Wire(update, 1, debug, 1);

            // Update's output 1 carries the frame time, so with a 0.5 second frame the Debug node
            // logs 0.5. The expected text uses float.ToString, so the test passes under any
            // culture's decimal sign.
            graph.Load().Frames(1, 0.5f);

            Assert.Equal(new[] { 0.5f.ToString() }, graph.LogLines);
        }

        [Fact]
        public void IfSendsFlowToFalseWhenTheConditionIsFalse()
        {
            var graph = new Graph();
            var branch = graph.Add("If", 2, 2);
            graph.Update(branch);
            graph.Wire(graph.Bool(false), 0, branch, 1);
            // Output 0 is the true branch and output 1 the false one, so only the "no" node may
            // log.
            graph.Wire(branch, 0, Debug(graph, "yes"), 0);
            graph.Wire(branch, 1, Debug(graph, "no"), 0);

            graph.Load().Frames(1);

            Assert.Equal(new[] { "no" }, graph.LogLines);
        }

        [Fact]
        public void IfHandsFlowThroughAnImportExportNode()
        {
            var graph = IfThroughImportExport(out _, out _);

            graph.Load().Frames(1);

            Assert.Equal(new[] { "through" }, graph.LogLines);
        }

        [Fact]
        public void ImportExportNodeRemovesItselfWhenItsLinkIsCleared()
        {
            var graph = IfThroughImportExport(out var branch, out var port).Load();

            // Destroying the If clears the link into the port's input. The test expects the
            // Import/Export node to drop out of the tree as a result.
            graph.Node(branch).DestroyNode();

            Assert.Null(graph.Node(port));
        }

        /// <summary>
        /// A Tasks node whose tasks each run a Debug node that logs the task's name.
        /// </summary>
        static NodeFileEntry Tasks(Graph graph, out NodeFileEntry[] logs, params string[] names)
        {
            logs = new NodeFileEntry[names.Length];
            // Output 0 is kept for wiring to Complete Task nodes. Outputs 1 to n each start one
            // task, so task i uses output i + 1.
            var tasks = graph.Add("Tasks", 1, 1 + names.Length);
            var entries = new TaskNode.TaskEntry[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                entries[i] = new TaskNode.TaskEntry { OutputGuid = tasks.Outputs[i + 1].Identity, TaskName = names[i] };
                logs[i] = Debug(graph, names[i]);
                graph.Wire(tasks, i + 1, logs[i], 0);
            }
            tasks.ExtraDataStringId = Guid.NewGuid();
            // The task list is saved as JSON in the string table under the entry's extra data
            // Guid, the same place Add puts extra data.
            graph.File.StringList[tasks.ExtraDataStringId] = JsonConvert.SerializeObject(entries);
            graph.Update(tasks);
            return tasks;
        }

        [Fact]
        public void TasksRunTheCurrentTaskAndCompleteTaskMovesOn()
        {
            var graph = new Graph();
            var tasks = Tasks(graph, out var logs, "a", "b");
            var next = graph.Add("Complete Task", 2, 1);
            graph.Wire(logs[0], 0, next, 0);
            graph.Wire(tasks, 0, next, 1);
            graph.Wire(next, 0, Debug(graph, "done"), 0);
            // The Complete Task with NextIsChecked false and SelectedIndex 0 sends the tasks back
            // to the first one. Trace: frame 1 logs a, and the plain Complete Task moves on,
            // logging done. Frame 2 logs b, and this node returns to task 0; nothing is wired
            // after it, so nothing more is logged. Frame 3 logs a and done again.
            var first = graph.Add("Complete Task", 2, 1, "{\"NextIsChecked\":false,\"SelectedIndex\":0}");
            graph.Wire(logs[1], 0, first, 0);
            graph.Wire(tasks, 0, first, 1);

            graph.Load().Frames(3);

            Assert.Equal(new[] { "a", "done", "b", "a", "done" }, graph.LogLines);
        }

        /// <summary>
        /// Each task logs its name, then reaches a Complete Task set to go to the next task, and
        /// after it a Debug node logs "done".
        /// </summary>
        static string TasksWithNext(int frames, params string[] names)
        {
            var graph = new Graph();
            var tasks = Tasks(graph, out var logs, names);
            foreach (var log in logs)
            {
                var next = graph.Add("Complete Task", 2, 1, "{\"NextIsChecked\":true}");
                graph.Wire(log, 0, next, 0);
                graph.Wire(tasks, 0, next, 1);
                graph.Wire(next, 0, Debug(graph, "done"), 0);
            }
            graph.Load().Frames(frames);
            return string.Join(" ", graph.LogLines);
        }

        [Fact]
        public void CompleteTaskNextLoopsBackToTheFirstTaskEveryRound()
        {
            // Each frame logs the current task and then done. With three tasks, frame 4 is back at
            // a, so eight frames end on b. With one task, the next task is always itself.
            Assert.Equal("a done b done c done a done b done c done a done b done", TasksWithNext(8, "a", "b", "c"));
            Assert.Equal("only done only done only done", TasksWithNext(3, "only"));
        }

        [Fact]
        public void TaskNamesMatchWithoutCaseAndUnknownChoicesAreIgnored()
        {
            var graph = new Graph();
            var entry = Tasks(graph, out _, "a", "b", "c");
            var tasks = (TaskNode)graph.Load().Node(entry);

            // "B" picks task b despite the case. The unknown name and index 3 (past the last of
            // three tasks) leave b current, so the frame logs only b.
            tasks.SetCurrentTask("B");
            tasks.SetCurrentTask("unknown");
            tasks.SetCurrentTask(3);
            graph.Frames(1);
            Assert.Equal(new[] { "b" }, graph.LogLines);
        }

        [Fact]
        public void DelayPassesFlowOnceItsTimeIsReachedAndResetStartsItAgain()
        {
            var graph = new Graph();
            foreach (bool reset in new[] { false, true })
            {
                var delay = graph.Add("Delay", 3, 1);
                graph.Update(delay);
                graph.Wire(graph.Float(1), 0, delay, 1);
                if (reset)
                    graph.Wire(graph.Bool(true), 0, delay, 2);
                graph.Wire(delay, 0, Debug(graph, reset ? "reset" : "kept"), 0);
            }

            // Both delays wait 1 second and each frame adds 0.25, so frame 4 is the first to reach
            // it. The kept delay then passes flow every frame up to 8. The delay whose reset is
            // held true passes at frame 4 and again only at frame 8. Within a frame, kept logs
            // before reset because it was added first.
            graph.Load().Frames(8, 0.25f);

            Assert.Equal(new[] { "kept", "reset", "kept", "kept", "kept", "kept", "reset" }, graph.LogLines);
        }

        [Fact]
        public void TimerSumsFrameTimeAndResetSetsItToZero()
        {
            var graph = new Graph();
            var timer = graph.Add("Timer", 2, 2);
            graph.Update(timer);
            var resetTimer = graph.Add("Timer", 2, 2);
            graph.Update(resetTimer);
            graph.Wire(graph.Bool(true), 0, resetTimer, 1);

            graph.Load().Frames(3, 0.25f);

            // 3 frames × 0.25 s = 0.75 s on the timer's output 1. The timer with reset held true
            // stays at 0.
            Assert.Equal(0.75f, graph.FloatOf(timer, 1));
            Assert.Equal(0f, graph.FloatOf(resetTimer, 1));
        }
    }
}
