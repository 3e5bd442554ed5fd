/*
 * Applies one selectable single-argument math function to a float input and exposes the result as
 * a float output. Both constructors go through MakeIO, which stores the operation string and
 * builds the flow in, x, flow out and result pins, in the order the loading constructor indexes
 * them. When flow arrives, RunAction reads x, picks the function by matching the operation string,
 * caches the result in m_Result and then calls Run. The output lambda returns that cached value.
 * An exception inside the switch is logged and turns the result into 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes
{
    public class MathFunction1Node : NodeBase
    {
        private InputBase? m_AInput = null;
        private OutputBase? m_FloatOutput = null;

        /// <summary>
        /// Name of the function to apply. It must equal one of RunAction's case labels exactly,
        /// including spaces and letter case, or m_Result stays as it was.
        /// </summary>
        private string m_Operation;

        private float m_Result = 0;

        /// <summary>
        /// Its eighteen entries are the same strings as RunAction's eighteen case labels.
        /// </summary>
        private List<string> m_ComparisonList = new List<string>{
            "rad sin",
            "rad cos",
            "rad tan",
            "rad asin",
            "rad acos",
            "rad atan",
            "deg sin",
            "deg cos",
            "deg tan",
            "deg asin",
            "deg acos",
            "deg atan",
            "deg to rad",
            "rad to deg",
            "log10",
            "ln",
            "* PI",
            "Abs",
        };
        public override string NodeClassName => "f(x)";

        public MathFunction1Node(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            // Only four id/reference pairs are needed here, for flow in, x, flow out and result.
            // Every reference starts as INVALID_GUID.
            MakeIO(nodeInstanceGuid, ">", Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Rebuild from a saved entry; the operation is the entry's extra-data string.
        /// </summary>
        public MathFunction1Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            // Inputs[0] is flow and [1] is x, and Outputs[0] is flow and [1] is result, matching
            // the order pins are added in MakeIO.
            MakeIO(nodeFileEntry.Identity, nodeFile.StringList[nodeFileEntry.ExtraDataStringId], nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);
        }

        private void MakeIO(Guid nodeInstanceGuid, string operation, Guid flowInputId, Guid flowInputRef, Guid aInputId, Guid aInputRef, Guid flowOutputId, Guid flowOutputRef, Guid floatOutputId, Guid floatOutputRef){
            m_Operation = operation;
            // Flow
            {
                InputBase input = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                input.OutputReference = flowInputRef;
                input.RunAction = RunAction;
                Inputs.Add(input);
            }
            // input A
            {
                m_AInput = new InputBase(NodeTree, nodeInstanceGuid, aInputId, "x", NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
                m_AInput.OutputReference = aInputRef;
                Inputs.Add(m_AInput);
            }

            // output flow
            {
                OutputBase output = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                output.InputReference = flowOutputRef;
                Outputs.Add(output);
            }

            // Output float
            {
                m_FloatOutput = new FloatOutput(NodeTree, nodeInstanceGuid, floatOutputId, () => m_Result);
                m_FloatOutput.DisplayName = "result";
                m_FloatOutput.InputReference = floatOutputRef;
                Outputs.Add(m_FloatOutput);
            }
        }

        public void RunAction()
        {
            float aVal = m_AInput!.GetFloat();

            // The try covers only the switch; reading x happens before it.
            try{ 
            switch(m_Operation)
            {

                case "rad sin":
                    m_Result = Mathf.Sin(aVal); // radians
                    break;                

                case "rad cos":
                    m_Result = Mathf.Cos(aVal); // radians
                    break;                

                case "rad tan":
                    m_Result = Mathf.Tan(aVal); // radians
                    break;                

                // The rad inverses return radians. An argument outside [-1, 1] gives NaN rather
                // than an exception.
                case "rad asin":
                     m_Result = Mathf.Asin(aVal); // radians
                    break;                

                case "rad acos":
                     m_Result = Mathf.Acos(aVal); // radians
                    break;                

                case "rad atan":
                    m_Result = Mathf.Atan(aVal); // radians
                    break;                

                case "deg sin":
                     // deg sin, cos and tan convert the argument to radians first: deg sin of 30
                     // is sin(0.5236), which is 0.5. The deg inverses give their angle in degrees.
                     m_Result = Mathf.Sin(aVal * Mathf.Deg2Rad); // radians
                    break;                

                case "deg cos":
                     m_Result = Mathf.Cos(aVal * Mathf.Deg2Rad); // radians
                    break;                

                case "deg tan":
                     m_Result = Mathf.Tan(aVal * Mathf.Deg2Rad); // radians
                    break;                

                // Asin of 0.5 is 0.5236 rad, which times Rad2Deg gives 30.
                case "deg asin":
                    m_Result = Mathf.Asin(aVal) * Mathf.Rad2Deg; // degrees
                    break;                

                case "deg acos":
                     m_Result = Mathf.Acos(aVal) * Mathf.Rad2Deg; // degrees
                    break;                

                case "deg atan":
                    m_Result = Mathf.Atan(aVal) * Mathf.Rad2Deg; // degrees
                    break;              

                case "deg to rad":
                     m_Result = (aVal * Mathf.Deg2Rad); // radians
                    break;              

                // For x = PI this gives 180.
                case "rad to deg":
                     m_Result = (aVal * Mathf.Rad2Deg);
                    break;

                // log10 of 1000 is 3. An input of 0 yields -Infinity and a negative input yields
                // NaN, rather than throwing.
                case "log10":
                     m_Result = Mathf.Log10(aVal);
                    break;

                // Natural logarithm: ln of e is 1.
                case "ln":
                     m_Result = Mathf.Log(aVal);
                    break;

                // Multiplies by pi, so x = 2 gives about 6.2832.
                case "* PI":
                     m_Result = (aVal * Mathf.PI);
                    break;

                case "Abs":
                     m_Result = Mathf.Abs(aVal);
                    break;
                }
            }
            catch(Exception e){
                // On failure the message is logged and the output falls back to 0 instead of
                // keeping an older value.
                Debug.LogError(e.Message);
                m_Result= 0.0f;
            }
            
            // Run is reached on both the normal and the failure path, so flow continues either
            // way.
            Run();
        }

    }
}
