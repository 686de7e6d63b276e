/*
 * Resolves Structured Text expressions over the variables of a DCP file, such as a plain name, a
 * struct member or an array element, to an absolute address and a type name. Create reads the VM
 * specification path and the variable list; each query then tokenizes and parses the text with the
 * ST compiler classes, builds an expression tree and walks it with SearchExpressionTree. The walk
 * fills a fresh SearchData with the root variable's address, member and index offsets, and the
 * variable resolved last. The tokenizer, parser and parser arguments are shared by all queries on
 * one instance.
 */
using CPDev.STComp05;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObleDex.Classes
{
    public class STExpressionResolver
    {
        #region Private classes
        /// <summary>
        /// State of one walk: parentVariable is the variable or member resolved last, whose type
        /// GetExpressionType reports; baseAddress is the root variable's address; totalOffset sums
        /// struct member offsets and array index offsets.
        /// </summary>
        private class SearchData
        {
            public Variable parentVariable;
            public uint baseAddress;
            public uint totalOffset;

            public SearchData()
            {
                parentVariable = null;
                baseAddress = 0;
                totalOffset = 0;
            }

            /// <summary>
            /// Example: baseAddress 0x100 and totalOffset 6 give 0x106.
            /// </summary>
            public uint AbsoluteAddress
            {
                get { return baseAddress + totalOffset; }
            }

        }
        #endregion

        #region Fields

        /// <summary>
        /// Set only by Create, the only path to an instance since the constructor is private.
        /// </summary>
        private List<Variable> projectVariables;
        private STTokenizer tkn;
        private STParser parser;
        private STParser.ParserArguments parserArg;

        #endregion

        #region Constructor
        /// <summary>
        /// Registering the elementary types into GlobalRoot lets array base types be looked up
        /// later with QueryGlobalNameType.
        /// </summary>
        private STExpressionResolver()
        {
            this.tkn = new STTokenizer(6);

            this.parser = new STParser();
            this.parserArg = parser.GetDefaultParserArgumentsInstance();
            parser.RegisterElementaryTypes(parserArg.GlobalRoot, parserArg.Errors);
        }

        #endregion

        #region Static methods
        /// <summary>
        /// Returns null when the parser cannot load the VM specification, and the error message is
        /// discarded. The path read from the DCP may be null and is passed on unchanged; the DCP is
        /// loaded once per DcpParser call, so twice here.
        /// </summary>
        public static STExpressionResolver Create(string dcpFile)
        {
            STExpressionResolver resolver = new STExpressionResolver();
            string vmSpecification = DcpParser.GetVMSpecification(dcpFile);
            string errMsg;
            if (!resolver.parser.LoadInitialDataEx2(vmSpecification, resolver.parserArg, "2.5", out errMsg))
            {
                return null;
            }

            resolver.projectVariables = DcpParser.GetVariables(dcpFile);

            return resolver;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the held list itself, so changes made through it affect later name lookups.
        /// </summary>
        public List<Variable> GetVariables()
        {
            return projectVariables;
        }

        /// <summary>
        /// Any failure, including an unknown name, an unparsable expression or an index out of
        /// bounds, gives valid false and addr 0, because ParseExpressionTree turns exceptions into
        /// null.
        /// </summary>
        public ExpressionAddr GetExpressionAddress(string expression)
        {
            SearchData data = ParseExpressionTree(expression);
            ExpressionAddr ret;

            if (data != null)
            {
                ret.addr = data.AbsoluteAddress;
                ret.valid = true;
            }
            else
            {
                ret.addr = 0;
                ret.valid = false;
            }

            return ret;
        }

        /// <summary>
        /// Indexing leaves parentVariable on the array, so both an array name and one of its
        /// elements report the array's BaseType, falling back to its Type when BaseType is empty; a
        /// struct member reports its own Type, and an unresolved expression gives an empty string.
        /// </summary>
        public string GetExpressionType(string expression)
        {
            SearchData data = ParseExpressionTree(expression);
            if (data != null && data.parentVariable != null)
            {
                var array = data.parentVariable as VariableArray;
                if (array == null)
                {
                    return data.parentVariable.Type;
                }

                return string.IsNullOrEmpty(array.BaseType) ? array.Type : array.BaseType;
            }
            return string.Empty;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns a SearchData only when tokenizing, parsing, tree building and the name walk all
        /// succeed, otherwise null. Exceptions thrown in the walk, such as out-of-bounds indexes or
        /// unknown element sizes, are caught here and also give null.
        /// </summary>
        private SearchData ParseExpressionTree(string expression)
        {
            SearchData searchData = null;

            TokenList tl = tkn.TokenizeSTStream(expression.ToCharArray(), 1);
            if (tl.AdjustToZeroItem())
            {
                try
                {
                    parserArg.Tokens = tl;
                    int errNr;
                    TokenList ptl = parser.ParseExpression(parserArg, out errNr);
                    // Error numbers 0 and 1 are both treated as a usable parse.
                    if (errNr == 0 || errNr == 1)
                    {
                        if (ptl != null)
                        {
                            ExpressionNode tree;
                            // CreateExpressionTree needs an owning program identifier, so a
                            // throwaway one named <internal> is built for each query.
                            STIdentifier curPrgm = new STProgram();
                            curPrgm.Nazwa = "<internal>";
                            curPrgm.fSrcLineOffset = 0;
                            curPrgm.fSourceCodeInfo = new SrcCodeInfo(SrcCodeInfo.SourceType.Expression);
                            if (parser.CreateExpressionTree(curPrgm, ptl, parserArg, out tree))
                            {
                                // A new SearchData per query keeps offsets from earlier queries
                                // out of the result.
                                searchData = new SearchData();
                                var nameCheck = SearchExpressionTree(tree, FindVariableByName, searchData);
                                if (nameCheck.Key)
                                {
                                    return searchData;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        private Variable FindVariableByName(string nameToCheck)
        {
            // Case-insensitive with invariant culture; only top-level variables are searched, and
            // the first match wins if names repeat. Null means no such variable.
            return projectVariables.Find(v => v.Name.Equals(nameToCheck, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Checks if entire variable declaration is present int project.
        /// Drills down through struct and array nodes to check if all variable names are valid
        /// eg. checks if 'Bureport1.topbar' is present in project variables.
        /// </summary>
        /// <param name="node">Root node to start check from.</param>
        /// <param name="variableCheck">Function used to check if variable is present.</param>
        /// <param name="data">Collects the found variable, its address and offset.</param>
        /// <returns>True if everything is ok, false if found invalid declaration; with the checked name where known.</returns>
        private KeyValuePair<bool, string> SearchExpressionTree(ExpressionNode node, Func<string, Variable> variableCheck, SearchData data)
        {
            // tree node with children eg []
            if (node.Data.Tekst.Equals("[]"))
            {
                // Number children are indexes in order, curIndex counting dimensions; the first
                // child is walked to set the base variable, and any other index cannot be resolved.
                bool success = true;
                // curIndex advances for each numeric child, even when the parent is not an array,
                // so it equals that number's position among the indexes.
                int curIndex = 0;
                foreach (ExpressionNode child in node.Nodes)
                {
                    if (child.Data.Typ != STTokenType.AnyNumber)
                    {
                        var pair = SearchExpressionTree(child, variableCheck, data);
                        // With &= one failed child makes the whole result false, but the loop
                        // still walks the remaining children.
                        success &= pair.Key && child == node.FirstChildNode;
                    }
                    else
                    {
                        // A number whose parent is not an array adds no offset.
                        if (data.parentVariable is VariableArray)
                        {
                            var array = data.parentVariable as VariableArray;
                            int index;

                            // Text that is not an int adds nothing and does not fail.
                            if (int.TryParse(child.Data.Tekst, out index))
                            {
                                // Bounds are inclusive and the index is made zero-based, e.g.
                                // LoBound 1 and index 3 give 2.
                                if (array.Dimensions[curIndex].LoBound <= index && array.Dimensions[curIndex].UpBound >= index)
                                {
                                    index = index - array.Dimensions[curIndex].LoBound;

                                    #region Size of a single element
                                    // Struct arrays take the element size from BaseStruct.Size;
                                    // other arrays ask the compiler's type table for the allocated
                                    // size of BaseType, and an unresolved or unallocated type
                                    // throws.
                                    int typeSize = 0;

                                    if (array is VariableStructArray)
                                    {
                                        if ((array as VariableStructArray).BaseStruct == null)
                                        {
                                            throw new Exception(string.Format("Cannot resolve type: {0}", array.Type));
                                        }
                                        typeSize = (array as VariableStructArray).BaseStruct.Size;
                                    }
                                    else
                                    {
                                        int iErrVal;
                                        var typeInfo = parserArg.GlobalRoot.QueryGlobalNameType(array.BaseType, out iErrVal) as STAbstractType;
                                        if (typeInfo == null)
                                        {
                                            throw new Exception(string.Format("Cannot resolve base type: {0} of {1}", array.BaseType, array.Type));
                                        }

                                        if (typeInfo.fAllocated == AllocStatus.Allocated)
                                        {
                                            typeSize = typeInfo.fAllocSize;
                                        }
                                        else
                                        {
                                            throw new Exception(string.Format("Cannot determine type size: {0}", array.BaseType));
                                        }
                                    }
                                    #endregion

                                    // we want number of elements in the dimension below
                                    int elementCount = 1;
                                    // Row-major stride: elementCount is the product of Size over
                                    // every dimension after curIndex. Example: later dimensions of
                                    // Size 5 and 4 give 20, so a zero-based index of 2 on the
                                    // first dimension becomes 40 elements and, with an element
                                    // size of 2, adds 80 to totalOffset.
                                    for (int idx = array.Dimensions.Count - 1; idx > curIndex; idx--)
                                    {
                                        elementCount = elementCount * array.Dimensions[idx].Size;
                                    }
                                    index = index * elementCount;

                                    index *= typeSize;
                                    data.totalOffset += (uint)index;
                                }
                                else
                                {
                                    throw new Exception(string.Format("Index {0} out of bounds: [{1}..{2}]", array.Name, array.Dimensions[curIndex].LoBound, array.Dimensions[curIndex].UpBound));
                                }
                            }
                        }
                        curIndex++;
                    }
                }
                return new KeyValuePair<bool, string>(success, null);
            }
            // tree node with children eg .
            if (node.Data.Tekst.Equals("."))
            {
                // first child is variable name
                if (node.FirstChildNode.GetTreeDepth(0) == 0)
                {
                    // A plain first child is looked up as a project variable, replacing
                    // parentVariable and baseAddress.
                    Variable retVar = variableCheck(node.FirstChildNode.Data.Tekst);
                    if (retVar == null)
                    {
                        return new KeyValuePair<bool, string>(false, node.FirstChildNode.Data.Tekst);
                    }
                    data.parentVariable = retVar;
                    data.baseAddress = retVar.Address;

                    // For a struct root the last child must name one of its members, whose
                    // ParentOffset is added, e.g. a struct at 0x40 and a member at offset 4
                    // resolve to 0x44; for any other root the member name is not checked and the
                    // root itself is the result.
                    if (retVar is VariableStruct)
                    {
                        if (node.LastChildNode != null)
                        {
                            Variable member = (retVar as VariableStruct).Members.FirstOrDefault(
                                m => m.Name.Equals(node.LastChildNode.Data.Tekst, StringComparison.InvariantCultureIgnoreCase));
                            if (member != null)
                            {
                                data.parentVariable = member;
                                data.totalOffset += member.ParentOffset;
                                return new KeyValuePair<bool, string>(true, node.FirstChildNode.Data.Tekst);
                            }
                        }
                        return new KeyValuePair<bool, string>(false, node.LastChildNode.Data.Tekst);
                    }
                    // found variable
                    return new KeyValuePair<bool, string>(true, node.FirstChildNode.Data.Tekst);
                }

                // A compound left side, such as a.b.c or arr[2].x, is walked first; the last child
                // is then looked up among the members of whatever it resolved to.
                var firstPair = SearchExpressionTree(node.FirstChildNode, variableCheck, data);
                if (firstPair.Key)
                {
                    if (data.parentVariable is VariableStruct)
                    {
                        Variable member = (data.parentVariable as VariableStruct).Members.FirstOrDefault(
                              m => m.Name.Equals(node.LastChildNode.Data.Tekst, StringComparison.InvariantCultureIgnoreCase));
                        if (member != null)
                        {
                            data.parentVariable = member;
                            data.totalOffset += member.ParentOffset;
                            return new KeyValuePair<bool, string>(true, node.LastChildNode.Data.Tekst);
                        }
                    }
                    // in case of: arr[x].struct.field, there is a need to get member from base struct
                    else if (data.parentVariable is VariableStructArray)
                    {
                        // After arr[2] the parent is still the struct array, with the element
                        // offset already added, so the member is taken from BaseStruct and its
                        // ParentOffset added on top.
                        foreach (Variable member in (data.parentVariable as VariableStructArray).BaseStruct.Members)
                        {
                            if (member.Name.Equals(node.LastChildNode.Data.Tekst, StringComparison.InvariantCultureIgnoreCase))
                            {
                                data.parentVariable = member;
                                data.totalOffset += member.ParentOffset;
                                return new KeyValuePair<bool, string>(true, node.LastChildNode.Data.Tekst);
                            }
                        }
                    }

                }
                // Reached when the left side failed or the last child names no member.
                return new KeyValuePair<bool, string>(false, null);
            }
            // tree node is a variable
            if (node.Data.Typ == STTokenType.AnyName)
            {
                // A bare name sets the root variable; totalOffset is not touched and keeps what
                // the walk has added so far.
                Variable retVar = variableCheck(node.Data.Tekst);
                if (retVar != null)
                {
                    data.parentVariable = retVar;
                    data.baseAddress = retVar.Address;
                    return new KeyValuePair<bool, string>(true, node.Data.Tekst);
                }
                return new KeyValuePair<bool, string>(false, node.Data.Tekst);
            }
            // tree node is a number
            if (node.Data.Typ == STTokenType.AnyNumber)
            {
                // A number reached directly here is checked against the first dimension only, with
                // no stride for later dimensions.
                if (data.parentVariable is VariableArray)
                {
                    var array = data.parentVariable as VariableArray;
                    int index;
                    if (int.TryParse(node.Data.Tekst, out index))
                    {
                        if (array.Dimensions[0].LoBound <= index && array.Dimensions[0].UpBound >=  index)
                        {
                            index = index - array.Dimensions[0].LoBound;

                            #region Size of a single element
                            int typeSize = 0;

                            if (array is VariableStructArray)
                            {
                                if (string.IsNullOrEmpty((array as VariableStructArray).BaseType))
                                {
                                    throw new Exception(string.Format("Cannot resolve type: {0}", array.Type));
                                }                                
                                typeSize = (array as VariableStructArray).BaseStruct.Size;
                            }
                            else
                            {
                                int iErrVal;
                                var typeInfo = parserArg.GlobalRoot.QueryGlobalNameType(array.BaseType, out iErrVal) as STAbstractType;
                                if (typeInfo == null)
                                {
                                    throw new Exception(string.Format("Cannot resolve base type: {0} of {1}", array.BaseType, array.Type));
                                }

                                if (typeInfo.fAllocated == AllocStatus.Allocated)
                                {
                                    typeSize = typeInfo.fAllocSize;
                                }
                                else
                                {
                                    throw new Exception(string.Format("Cannot determine type size: {0}", array.BaseType));
                                }
                            }
                            #endregion

                            // Example: LoBound 1, index 4 and element size 2 add (4 - 1) * 2 = 6.
                            index = index * typeSize;
                            data.totalOffset += (uint)index;
                            return new KeyValuePair<bool, string>(true, node.Data.Tekst);
                        }
                        // Caught by ParseExpressionTree, so the query result is invalid.
                        throw new Exception(string.Format("Index {0} out of bounds: [{1}..{2}]", array.Name, array.Dimensions[0].LoBound, array.Dimensions[0].UpBound));
                    }
                    return new KeyValuePair<bool, string>(false, node.Data.Tekst);

                }
                // A number with no array context is accepted and adds nothing.
                return new KeyValuePair<bool, string>(true, node.Data.Tekst);
            }
            // Any other node kind fails the walk.
            return new KeyValuePair<bool, string>(false, null);
        }

        #endregion
        /// <summary>
        /// Result of GetExpressionAddress; addr is meaningful only when valid is true, and is 0
        /// otherwise.
        /// </summary>
        public struct ExpressionAddr
        {
            public uint addr;
            public bool valid;
        }
    }
}
