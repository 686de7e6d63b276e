/*
 * Reads variable declarations and the VM specification path from a DCP XML file. GetVariables
 * loads the document and passes every global VAR node to GetVariable, which looks up a matching
 * TYPE node to choose between a plain variable, an array, a struct array or a struct. GetVariable
 * and GetStructType call each other, so struct members that are themselves structs or arrays are
 * built recursively. Each public call loads the file again; nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ObleDex.Classes
{
    public static class DcpParser
    {
        public static List<Variable> GetVariables(string pathToDcpFile)
        {
            List<Variable> variables = new List<Variable>();

            XmlDocument xmlDcp = new XmlDocument();
            xmlDcp.Load(pathToDcpFile);
            // The leading // searches the whole document, so VAR nodes under any TARGET/GLOBAL
            // path are read, in document order.
            XmlNodeList nodeList = xmlDcp.SelectNodes("//TARGET/GLOBAL/VAR");

            foreach (XmlNode node in nodeList)
            {
                Variable variable = GetVariable(node);
                variables.Add(variable);
            }

            return variables;
        }

        public static string GetVMSpecification(string pathToDcpFile)
        {
            XmlDocument xmlDcp = new XmlDocument();
            xmlDcp.Load(pathToDcpFile);
            XmlNode vmNode = xmlDcp.SelectSingleNode("//TARGET/VMACH/FILE_LOC");
            // Null when the DCP has no FILE_LOC node.
            return vmNode != null ? vmNode.InnerText : null;
        }

        public static Variable GetVariable(XmlNode variableNode)
        {
            Variable variable = new Variable();
            // PType is read only when Type does not start with '?', because of the short-circuit
            // in the test below.
            string type = variableNode.Attributes["Type"].Value;

            // if it is a struct or array of structs or arrays of some elementary type
            if (type.StartsWith("?") || !variableNode.Attributes["PType"].Value.StartsWith("$"))
            {
                // A Type with no matching TYPE node, or a TYPE node without Status, leaves the
                // plain Variable created above.
                XmlNode typeNode = variableNode.OwnerDocument.SelectSingleNode(string.Format("//TARGET/GLOBAL/TYPE[@LName='{0}']", type));
                if (typeNode != null)
                {
                    XmlNode statusNode = typeNode.Attributes["Status"];
                    if (statusNode != null)
                    {
                        switch (statusNode.Value)
                        {
                            case "array":
                                // Any PTypeOfStatus other than struct type gives a VariableArray
                                // of the element type named in TypeOf.
                                switch (typeNode.Attributes["PTypeOfStatus"].Value)
                                {
                                    case "struct type":
                                        VariableStructArray structArray = new VariableStructArray
                                        {
                                            BaseType = typeNode.Attributes["TypeOf"].Value
                                        };
                                        // The element struct is looked up by TypeOf, not by the
                                        // array's own type name.
                                        structArray.BaseStruct = GetStructType(variableNode.OwnerDocument, structArray.BaseType);
                                        variable = structArray;
                                        break;
                                    case "build-in type":
                                    default:
                                        variable = new VariableArray
                                        {
                                            BaseType = typeNode.Attributes["TypeOf"].Value
                                        };
                                        break;
                                }

                                // Dimensions are added in the order of the LEVEL nodes, which the
                                // resolver treats as first, second and later indexes; both bounds
                                // are inclusive decimal integers, e.g. LoBound 1 and UpBound 8.
                                XmlNodeList levelNodes = typeNode.SelectNodes("DIMENSIONS/LEVEL");
                                foreach (XmlNode levelNode in levelNodes)
                                {
                                    var loBoundNode = levelNode.Attributes["LoBound"];
                                    var upBoundNode = levelNode.Attributes["UpBound"];

                                    int loBound = int.Parse(loBoundNode.Value);
                                    int upBound = int.Parse(upBoundNode.Value);

                                    ArrayDimensions dimension = new ArrayDimensions
                                    {
                                        LoBound = loBound,
                                        UpBound = upBound
                                    };
                                    ((VariableArray)variable).Dimensions.Add(dimension);
                                }

                                break;
                            case "struct type":
                                variable = GetStructType(variableNode.OwnerDocument, type);
                                break;
                        }

                    }
                }
            }

            // attributes common to all variables
            variable.Type = variableNode.Attributes["Type"].Value;
            variable.Name = variableNode.Attributes["LName"].Value;
            variable.Task = 0;

            var addrNode = variableNode.Attributes["Addr"];
            if (addrNode != null)
            {
                // Addr is hexadecimal, so "1A" gives 26; without the attribute the address keeps
                // the value the new Variable starts with.
                variable.Address = Convert.ToUInt16(addrNode.Value, 16);
            }

            return variable;
        }

        private static VariableStruct GetStructType(XmlDocument xmlDcp, string structType)
        {
            VariableStruct structure = new VariableStruct();
            // Matches only TYPE nodes whose Status is struct type, so an array type of the same
            // name is not picked.
            XmlNode structNode = xmlDcp.SelectSingleNode(string.Format("//TARGET/GLOBAL/TYPE[@LName='{0}' and @Status='struct type']",
                structType));
            structure.Size = int.Parse(structNode.Attributes["Size"].Value);

            foreach (XmlNode member in structNode.SelectNodes("FIELDS/FIELD"))
            {
                Variable variable = GetVariable(member);
                // ParentOffset is a decimal member offset inside the struct, later added to the
                // struct's address by the expression resolver.
                variable.ParentOffset = ushort.Parse(member.Attributes["ParentOffset"].Value);
                if (variable != null)
                {
                    structure.Members.Add(variable);
                }
            }
            return structure;
        }
    }
}
