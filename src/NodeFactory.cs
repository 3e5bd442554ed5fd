/*
 * Maps class identifiers stored in a node file to node constructors, so a node graph can be filled
 * with fresh nodes or rebuilt from a saved file. A registry list holds one description per node
 * kind. Each description pairs a display name and context tag with a parsed class Guid and two
 * delegates: one builds a new node from a tree and an instance Guid, the other rebuilds a node
 * from a file and one of its entries. CreateNode takes a loaded entry and scans the registry for
 * the matching class Guid. It runs that description's load delegate and adds the result to the
 * tree before returning it. If the load throws, the error is logged; in that case, or when no
 * description matches, the caller gets null and must check for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WorldBuilder.Plugins;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes
{
    /// <summary>
    /// Each NodeFactory instance builds its own description list through the field initializer,
    /// parsing every class Guid string as it does. A malformed identifier in the list therefore
    /// makes the constructor throw before any node can be loaded.
    /// </summary>
    public class NodeFactory
    {
        /// <summary>
        /// Context tag passed to every description in the registry below. CreateNode matches on
        /// class Guid alone and never reads the context, so changing this string does not affect
        /// which node a saved entry loads as.
        /// </summary>
        public const string STD_CONTEXT = "DALTAVIO";
        
        /// <summary>
        /// Members take implicit integer values from 0 in declaration order, so Flow is 0, Float is
        /// 6 and TaskDescription is 14. Inserting or reordering members shifts every later value
        /// wherever these are stored or compared as numbers.
        /// </summary>
        public enum VarType
        {
            Flow,
            String,
            Bool,
            Vector2,
            Vector3,
            Vector4,
            Float,
            Int,
            GameObject,
            Color,
            Image2D,
            Image360,
            Audio,
            Model,
            TaskDescription
        }

        /// <summary>
        /// Registry entry describing one node kind: its label, context, stable class identifier and
        /// the two ways of producing an instance.
        /// </summary>
        public class NodeDescription
        {
            /// <summary>
            /// Display label such as "x*y" or "Timer". CreateNode does not use it for lookup, so
            /// two descriptions may share a label without changing how files load.
            /// </summary>
            public string name;
            /// <summary>
            /// Tag copied from the constructor argument; every description shown here receives
            /// STD_CONTEXT.
            /// </summary>
            public string context;
            /// <summary>
            /// Builds a brand-new node from the tree and an instance Guid. That Guid identifies the
            /// individual node, not its kind, which is classGuid; some entries name the parameter
            /// varGuid but pass it the same way.
            /// </summary>
            public Func<NodeTree, Guid, NodeBase> create;
            /// <summary>
            /// Rebuilds a node from a saved entry. Some lambdas pass only the entry to the node
            /// constructor and ignore the file argument, while others, such as the task, material,
            /// audio and literal nodes, also hand over the whole NodeFile.
            /// </summary>
            public Func<NodeTree, NodeFile, NodeFileEntry, NodeBase> load;
            /// <summary>
            /// Lookup key compared against NodeFileEntry.ClassGuid in CreateNode. It must stay
            /// unchanged for existing files to keep loading, and it must be unique, because only
            /// the first description with a given value is tried on a successful load.
            /// </summary>
            public Guid classGuid;

            /// <summary>
            /// Stores both delegates as given, without checking them. A null load delegate makes
            /// CreateNode produce null for entries of this class, because the call goes through a
            /// null-conditional invoke.
            /// </summary>
            public NodeDescription(string name, string context, string classId, Func<NodeTree, Guid, NodeBase> create,
                Func<NodeTree, NodeFile, NodeFileEntry, NodeBase> load)
            {
                this.name = name;
                this.context = context;
                this.create = create;
                this.load = load;
                // Parses the hyphenated text form, e.g. "c2215f54-749a-4216-836b-b2307e5a89ad"
                // becomes the Guid that saved Update entries carry. Malformed text throws
                // FormatException and null throws ArgumentNullException, either of which aborts
                // construction of the enclosing NodeFactory.
                this.classGuid = new Guid(classId);
            }
        }

        /// <summary>
        /// Registry of every node kind this factory can load. Order matters only when class Guids
        /// repeat, since CreateNode stops at the first successful match. The create delegates for
        /// Set Material Properties, Audio Player, Video Player, Trigger Zone, Display Text, Change
        /// Location and Scene Object pass NodeTree.INVALID_GUID as an extra argument. The literal
        /// entries start at 0f, 0, false or "" in VarMode.literal, and each Signal kind is followed
        /// by its matching Signal Event kind.
        /// </summary>
        private List<NodeDescription> m_NodeDescriptons = new List<NodeDescription>
        {
            new NodeDescription("Update", STD_CONTEXT, "c2215f54-749a-4216-836b-b2307e5a89ad",
                (NodeTree nodeTree, Guid instanceGuid) => { return new UpdateNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new UpdateNode(nodeTree, nodeFileEntry); } 
                ),

            new NodeDescription("If", STD_CONTEXT, "724156c8-3521-49f3-ab62-2db197ed6660",
                (NodeTree nodeTree, Guid instanceGuid) => { return new IfNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new IfNode(nodeTree, nodeFileEntry); } 
                ),

            new NodeDescription("Tasks", STD_CONTEXT, "3835b89e-fb77-4bb7-b2d8-37bd97e380ff",
                (NodeTree nodeTree, Guid instanceGuid) => { return new TaskNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new TaskNode(nodeTree, nodeFile, nodeFileEntry); } 
                ),

            new NodeDescription("Complete Task", STD_CONTEXT, "2ff75ea5-7493-4c1d-91cf-bda27c408c6e",
                (NodeTree nodeTree, Guid instanceGuid) => { return new CompleteTaskNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new CompleteTaskNode(nodeTree, nodeFile, nodeFileEntry); } 
                ),

            new NodeDescription("Delay", STD_CONTEXT, "479524f2-0d89-40c5-a5df-d599106d562b",
                (NodeTree nodeTree, Guid instanceGuid) => { return new DelayNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new DelayNode(nodeTree, nodeFileEntry); } 
                ),
            
            new NodeDescription("x*y", STD_CONTEXT, "5312b2ae-478d-4938-b403-42ad28758823",
                (NodeTree nodeTree, Guid instanceGuid) => { return new MultiplyNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new MultiplyNode(nodeTree, nodeFileEntry); }
                ),

            new NodeDescription("x*(x,y)", STD_CONTEXT, "27e275e5-d043-4d6f-b82a-b6800bffb0a8",
                (NodeTree nodeTree, Guid instanceGuid) => { return new ScalarMultiplyV2Node(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new ScalarMultiplyV2Node(nodeTree, nodeFileEntry); }
                ),

            new NodeDescription("x*(x,y,z)", STD_CONTEXT, "3211df23-0dca-437a-92a6-ca6824456c72",
                (NodeTree nodeTree, Guid instanceGuid) => { return new ScalarMultiplyV3Node(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new ScalarMultiplyV3Node(nodeTree, nodeFileEntry); }
                ),

            new NodeDescription("x+y", STD_CONTEXT, "491c5a5c-82c7-447e-a677-9da62a0e92bd",
                (NodeTree nodeTree, Guid instanceGuid) => { return new AddFloatNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new AddFloatNode(nodeTree, nodeFile, nodeFileEntry); }
                ),

            new NodeDescription("(x,y,z)+(x,y,z)", STD_CONTEXT, "56b22f10-c34f-43c6-be58-452dd9315592",
                (NodeTree nodeTree, Guid instanceGuid) => { return new AddVector3Node(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new AddVector3Node(nodeTree, nodeFile, nodeFileEntry); }
                ),

            new NodeDescription("Rotate(scene object)", STD_CONTEXT, "c77ae0be-53ca-4785-ac55-6691fa9759a2",
                (NodeTree nodeTree, Guid instanceGuid) => { return new RotateNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new RotateNode(nodeTree, nodeFileEntry); }
                ),

            new NodeDescription("Compare(x,y)", STD_CONTEXT, "f91e2624-745c-4ac5-bc99-3c9429bf8d1a",
                (NodeTree nodeTree, Guid instanceGuid) => { return new CompareFloatNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new CompareFloatNode(nodeTree, nodeFile, nodeFileEntry); }
                ),

            new NodeDescription("Is Identical (objA, objB)", STD_CONTEXT, "e6ddc5a8-4edc-4f35-9961-183fe5f3320d",
                (NodeTree nodeTree, Guid instanceGuid) => { return new CompareObjectsNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new CompareObjectsNode(nodeTree, nodeFile, nodeFileEntry); }
                ),

            new NodeDescription("f(x)", STD_CONTEXT, "af2d9796-e005-485d-b410-06c7db434f09",
                (NodeTree nodeTree, Guid instanceGuid) => { return new MathFunction1Node(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new MathFunction1Node(nodeTree, nodeFile, nodeFileEntry); }
                ),

            new NodeDescription("Lerp(V3a,V3b,t)", STD_CONTEXT, "f8d24fc2-2ebd-426a-8a89-cf235d2a4f13",
                (NodeTree nodeTree, Guid instanceGuid) => { return new LerpVector3(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new LerpVector3(nodeTree, nodeFileEntry); }
                ),

            new NodeDescription("Lerp(V4a,V4b,t)", STD_CONTEXT, "e43bb84b-b264-480b-87b6-25ec6083d18c",
                (NodeTree nodeTree, Guid instanceGuid) => { return new LerpVector4(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new LerpVector4(nodeTree, nodeFileEntry); }
                ),
            
            new NodeDescription("Slerp(R1,R2,t)", STD_CONTEXT, "86794180-418e-4dca-b9c4-87299433c505",
                (NodeTree nodeTree, Guid instanceGuid) => { return new SlerpVector4(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new SlerpVector4(nodeTree, nodeFileEntry); }
                ),

            new NodeDescription("Debug", STD_CONTEXT, "a3a75ccb-ebd1-46a7-934d-d4243280a056",
                (NodeTree nodeTree, Guid instanceGuid) => { return new DebugNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new DebugNode(nodeTree, nodeFileEntry); }
            ),

            new NodeDescription("Timer", STD_CONTEXT, "4685ffe9-90a8-4d26-8c8b-3054bb0e718a",
                (NodeTree nodeTree, Guid instanceGuid) => { return new TimerNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new TimerNode(nodeTree, nodeFileEntry); }
            ),

            new NodeDescription("Set Material Properties", STD_CONTEXT, "1d7d1a9c-804f-4335-95e6-f44c21f0f5aa",
                (NodeTree nodeTree, Guid instanceGuid) => { return new MaterialPropertiesNode(nodeTree, instanceGuid, NodeTree.INVALID_GUID); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new MaterialPropertiesNode(nodeTree, nodeFile, nodeFileEntry); }
            ),

            new NodeDescription("Audio Player", STD_CONTEXT, "44393e6e-9b5e-4919-9537-74de5d79e5a9",
                (NodeTree nodeTree, Guid instanceGuid) => { return new AudioPlayerNode(nodeTree, instanceGuid, NodeTree.INVALID_GUID); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new AudioPlayerNode(nodeTree, nodeFile, nodeFileEntry); }
            ),

            new NodeDescription("Video Player", STD_CONTEXT, "6dc4525b-0661-461c-9246-dc4a99ee8274",
                (NodeTree nodeTree, Guid instanceGuid) => { return new VideoPlayerNode(nodeTree, instanceGuid, NodeTree.INVALID_GUID); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new VideoPlayerNode(nodeTree, nodeFile, nodeFileEntry); }
            ),

            new NodeDescription("Trigger Zone", STD_CONTEXT, "e0866eae-62b9-4b84-9149-fb1ed97c1935",
                (NodeTree nodeTree, Guid instanceGuid) => { return new TriggerZoneNode(nodeTree, instanceGuid, NodeTree.INVALID_GUID); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new TriggerZoneNode(nodeTree, nodeFile, nodeFileEntry); }
            ),

            new NodeDescription("Display Text", STD_CONTEXT, "e7d40495-2d59-4b71-9f73-3b71480c3953",
                (NodeTree nodeTree, Guid instanceGuid) => { return new TextDispayNode(nodeTree, instanceGuid, NodeTree.INVALID_GUID); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new TextDispayNode(nodeTree, nodeFile, nodeFileEntry); }
            ),

            new NodeDescription("Change Location", STD_CONTEXT, "30718e87-bb96-49fb-b66f-98a3b8d07e5b",
                (NodeTree nodeTree, Guid instanceGuid) => { return new ChangeLocationNode(nodeTree, instanceGuid, NodeTree.INVALID_GUID); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new ChangeLocationNode(nodeTree, nodeFile, nodeFileEntry); }
            ),

            new NodeDescription("Group", STD_CONTEXT, "049fa8eb-977f-4908-96b3-93f9a3b1ac7d",
                (NodeTree nodeTree, Guid instanceGuid) => { return new GroupNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new GroupNode(nodeTree, nodeFileEntry); }
            ),

            new NodeDescription("Import/Export", STD_CONTEXT, "22f2a0f2-8269-4efe-961d-679a69894f50",
                (NodeTree nodeTree, Guid instanceGuid) => { return new ImportExportNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new ImportExportNode(nodeTree, nodeFile, nodeFileEntry); }
            ),



            new NodeDescription("Literal Float", STD_CONTEXT, "75e02e6c-1985-41ac-8290-fa7666209b61",
                (NodeTree nodeTree, Guid instanceGuid) => { return new FloatNode(nodeTree, instanceGuid, 0f, NodeBase.VarMode.literal); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new FloatNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Literal Vector2", STD_CONTEXT, "cb17a9aa-4a0a-45ff-8682-ebcbe2ea71f9",
                (NodeTree nodeTree, Guid instanceGuid) => { return new Vector2Node(nodeTree, instanceGuid, NodeBase.VarMode.literal); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new Vector2Node(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Literal Vector3", STD_CONTEXT, "f17dddda-7c5f-4aac-8582-626a62900ab5",
                (NodeTree nodeTree, Guid instanceGuid) => { return new Vector3Node(nodeTree, instanceGuid, NodeBase.VarMode.literal); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new Vector3Node(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Literal Vector4", STD_CONTEXT, "75574241-e508-47ae-a01b-c32754925e52",
                (NodeTree nodeTree, Guid instanceGuid) => { return new Vector4Node(nodeTree, instanceGuid, NodeBase.VarMode.literal); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new Vector4Node(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Literal Number", STD_CONTEXT, "e8e4f211-b920-40d0-b946-684ca29b84e9",
                (NodeTree nodeTree, Guid instanceGuid) => { return new IntNode(nodeTree, instanceGuid, 0, NodeBase.VarMode.literal); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new IntNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Literal Boolean", STD_CONTEXT, "2fbfaade-e116-4c28-9999-1c24e8fdfb2b",
                (NodeTree nodeTree, Guid instanceGuid) => { return new BoolNode(nodeTree, instanceGuid, false, NodeBase.VarMode.literal); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new BoolNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Literal Text", STD_CONTEXT, "d54e2397-533d-4772-9cd1-ae8339f270f1",
                (NodeTree nodeTree, Guid instanceGuid) => { return new StringNode(nodeTree, instanceGuid, "", NodeBase.VarMode.literal); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new StringNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Scene Object", STD_CONTEXT, "3d7601b1-cbbb-4c39-bfc1-f069abc5af10",
                (NodeTree nodeTree, Guid instanceGuid) => { return new GameObjectNode(nodeTree, instanceGuid, NodeTree.INVALID_GUID, NodeBase.VarMode.literal); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new GameObjectNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Literal Color", STD_CONTEXT, "4cf07da6-a511-43bc-b685-f1b95792909e",
                (NodeTree nodeTree, Guid instanceGuid) => { return new ColorNode(nodeTree, instanceGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new ColorNode(nodeTree, nodeFile, nodeFileEntry); }
            ),

            new NodeDescription("Bool Signal", STD_CONTEXT, "95cc31a3-f076-4af5-a8d9-b7b9cdb0fca4",
                (NodeTree nodeTree, Guid varGuid) => { return new BoolSignalNode(nodeTree, varGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new BoolSignalNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Bool Signal Event", STD_CONTEXT, "c6eae7fa-1bd8-44c1-a64d-7acf9c484950",
                (NodeTree nodeTree, Guid varGuid) => { return new BoolSignalEventNode(nodeTree, varGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new BoolSignalEventNode(nodeTree, nodeFile, nodeFileEntry); }
            ),

            new NodeDescription("Int Signal", STD_CONTEXT, "d10d6027-df06-4e6f-8190-4e6720ddf2b2",
                (NodeTree nodeTree, Guid varGuid) => { return new IntSignalNode(nodeTree, varGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new IntSignalNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Int Signal Event", STD_CONTEXT, "107d35e7-2884-476c-9ecf-583e5e4645e2",
                (NodeTree nodeTree, Guid varGuid) => { return new IntSignalEventNode(nodeTree, varGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new IntSignalEventNode(nodeTree, nodeFile, nodeFileEntry); }
            ),

            new NodeDescription("Float Signal", STD_CONTEXT, "58703b0a-6a45-4f9b-aeb1-9cd8612c5762",
                (NodeTree nodeTree, Guid varGuid) => { return new FloatSignalNode(nodeTree, varGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new FloatSignalNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Float Signal Event", STD_CONTEXT, "1664cfc9-0c43-4d45-99f1-9aef1c46a61a",
                (NodeTree nodeTree, Guid varGuid) => { return new FloatSignalEventNode(nodeTree, varGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new FloatSignalEventNode(nodeTree, nodeFile, nodeFileEntry); }
            ),

            new NodeDescription("String Signal", STD_CONTEXT, "81ed2705-b96d-49f1-bf9e-f134ead387c5",
                (NodeTree nodeTree, Guid varGuid) => { return new StringSignalNode(nodeTree, varGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new StringSignalNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("String Signal Event", STD_CONTEXT, "8fb93140-9498-4a15-93c1-67bee769d811",
                (NodeTree nodeTree, Guid varGuid) => { return new StringSignalEventNode(nodeTree, varGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new StringSignalEventNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
    
            new NodeDescription("Object Signal", STD_CONTEXT, "638c6d36-4061-441d-a401-c8ef7bd13329",
                (NodeTree nodeTree, Guid varGuid) => { return new ObjectSignalNode(nodeTree, varGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new ObjectSignalNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
            new NodeDescription("Object Signal Event", STD_CONTEXT, "ba1602b1-1741-4f05-8852-cc6a7281f220",
                (NodeTree nodeTree, Guid varGuid) => { return new ObjectSignalEventNode(nodeTree, varGuid); },
                (NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) => { return new ObjectSignalEventNode(nodeTree, nodeFile, nodeFileEntry); }
            ),
        };

        /// <summary>
        /// Finds the description whose class Guid equals the entry's ClassGuid, calls its load
        /// delegate with the given tree, file and entry, and registers the resulting node in the
        /// tree. For example, an entry with ClassGuid 491c5a5c-82c7-447e-a677-9da62a0e92bd reaches
        /// the "x+y" description and yields an AddFloatNode built from nodeFile and nodeFileEntry.
        /// The tree must be ready to accept nodes before this is called.
        /// </summary>
        public NodeBase CreateNode(NodeTree nodeTree, IReferenceProvider referenceProvider, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
        {
            // Linear scan over the registry, so lookup cost grows with the number of descriptions;
            // a match ends the loop only when loading succeeds.
            foreach (NodeDescription nodeDesc in m_NodeDescriptons)
            {
                // Guid equality compares the full 128-bit value, so entries match only when the
                // identifier is identical to the one parsed in the NodeDescription constructor.
                if (nodeDesc.classGuid == nodeFileEntry.ClassGuid)
                {
                    // Both the load delegate and AddNode run inside this block, so an exception
                    // from either one is caught and logged instead of aborting the caller's whole
                    // file load.
                    try
                    {
                        // The null-conditional invoke yields null instead of throwing when a
                        // description has no load delegate, and that null then flows on to
                        // AddNode.
                        NodeBase node = nodeDesc.load?.Invoke(nodeTree, nodeFile, nodeFileEntry);
                        // The node joins the tree before it is returned, so callers get a node
                        // that is already registered. If AddNode throws, the already-built node is
                        // dropped and the caller never sees it.
                        nodeTree.AddNode(node);
                        // Returning here ends the scan on the first successful load, so any later
                        // description sharing the same class Guid is never consulted.
                        return node;
                    }
                    catch(Exception exc)
                    {
                        // Logs through UnityEngine.Debug with the entry's class Guid and the full
                        // exception text. The loop then carries on, so a later description with
                        // the same Guid would still be tried before falling through to null.
                        Debug.LogError(string.Format("cannot create node of class {0}, Exception: {1}", nodeFileEntry.ClassGuid, exc));
                    }
                }
            }
            // Reached when no description matches the entry's class Guid or every matching load
            // failed. Unknown classes are not logged here, so a silent null usually means the
            // class Guid is missing from the registry.
            return null;
        }
    }
}
