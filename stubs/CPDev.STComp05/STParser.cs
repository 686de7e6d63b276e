// Stand-in for the outside CPDev.STComp05 compiler library, written from what ObleDex calls.
// Parses Structured Text variable expressions (a, s.m, arr[3], m[1,2], arr[2].x) and knows the
// elementary IEC 61131-3 types with the sizes given by a VM specification file.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CPDev.STComp05
{
    public class STParser
    {
        public class ParserArguments
        {
            public STGlobalRoot GlobalRoot { get; set; } = new STGlobalRoot();
            public List<string> Errors { get; set; } = new List<string>();
            public TokenList Tokens { get; set; } = new TokenList();
            /// <summary>Version requested in the last LoadInitialDataEx2 call.</summary>
            public string Version { get; set; }
        }

        private const int ErrNone = 0;
        private const int ErrNothingToParse = 2;
        private const int ErrUnknownToken = 3;
        private const int ErrNameExpected = 4;
        private const int ErrNumberExpected = 5;
        private const int ErrBracketExpected = 6;
        private const int ErrUnexpectedToken = 7;

        private static readonly string[] ElementaryTypes =
        {
            "BOOL", "BYTE", "SINT", "USINT", "INT", "UINT", "WORD", "DINT", "UDINT", "DWORD",
            "REAL", "LINT", "ULINT", "LWORD", "LREAL", "TIME", "DATE", "TOD", "DT"
        };

        public ParserArguments GetDefaultParserArgumentsInstance() => new ParserArguments();

        /// <summary>Registers the elementary types, not yet allocated; a name already present is reported in errors.</summary>
        public void RegisterElementaryTypes(STGlobalRoot root, List<string> errors)
        {
            if (root == null) throw new ArgumentNullException(nameof(root));
            foreach (string name in ElementaryTypes)
            {
                if (!root.Add(name, new STElementaryType(name)))
                {
                    errors?.Add($"Type {name} is already registered");
                }
            }
        }

        /// <summary>
        /// Reads the type sizes from the VM specification file, e.g.
        /// &lt;VMSpecification Name="..." Version="2.5"&gt;&lt;Type Name="INT" Size="2"/&gt;...,
        /// and marks the listed types as allocated. Fails when the file cannot be read or its
        /// version is higher than <paramref name="version"/>.
        /// </summary>
        public bool LoadInitialDataEx2(string vmSpecFile, ParserArguments args, string version, out string errMsg)
        {
            if (args == null) throw new ArgumentNullException(nameof(args));
            args.Version = version;
            if (string.IsNullOrWhiteSpace(vmSpecFile))
            {
                errMsg = "VM specification file name is empty";
                return false;
            }

            decimal fileVersion;
            var sizes = new List<KeyValuePair<string, int>>();
            try
            {
                string path = Path.GetFullPath(vmSpecFile);
                if (!File.Exists(path))
                {
                    errMsg = $"VM specification file not found: {vmSpecFile}";
                    return false;
                }

                XElement root = XDocument.Load(path).Root;
                if (root.Name != "VMSpecification")
                {
                    throw new FormatException("the root element is not VMSpecification");
                }
                if (!TryParseVersion((string)root.Attribute("Version"), out fileVersion))
                {
                    throw new FormatException("the Version attribute is missing or not a number");
                }
                foreach (XElement type in root.Elements("Type"))
                {
                    string name = (string)type.Attribute("Name");
                    int size;
                    if (string.IsNullOrWhiteSpace(name)
                        || !int.TryParse((string)type.Attribute("Size"), NumberStyles.None, CultureInfo.InvariantCulture, out size)
                        || size <= 0)
                    {
                        throw new FormatException($"a Type element has no valid Name and Size: {type}");
                    }
                    sizes.Add(new KeyValuePair<string, int>(name.Trim(), size));
                }
            }
            catch (Exception ex)
            {
                errMsg = $"VM specification file cannot be read: {vmSpecFile}: {ex.Message}";
                return false;
            }

            decimal requested;
            if (!TryParseVersion(version, out requested))
            {
                errMsg = $"Requested version \"{version}\" is not a number, cannot check VM specification file {vmSpecFile}";
                return false;
            }
            if (fileVersion > requested)
            {
                errMsg = $"VM specification file {vmSpecFile} has version {fileVersion}, higher than the requested {version}";
                return false;
            }

            foreach (STAbstractType type in args.GlobalRoot.Types)
            {
                type.fAllocated = AllocStatus.NotAllocated;
                type.fAllocSize = 0;
            }
            foreach (var pair in sizes)
            {
                int errVal;
                var type = args.GlobalRoot.QueryGlobalNameType(pair.Key, out errVal) as STAbstractType;
                if (type == null)
                {
                    args.Errors.Add($"VM specification file {vmSpecFile} lists unknown type {pair.Key}");
                    continue;
                }
                type.fAllocated = AllocStatus.Allocated;
                type.fAllocSize = pair.Value;
            }
            errMsg = string.Empty;
            return true;
        }

        /// <summary>
        /// Checks args.Tokens against variable := NAME { "." NAME | "[" index { "," index } "]" },
        /// index := NUMBER | NAME,
        /// and returns the tokens in postfix order, with "." and "[]" operator tokens after their
        /// operands. errNr is 0 on success; on error it is non-zero and the result is null.
        /// </summary>
        public TokenList ParseExpression(ParserArguments args, out int errNr)
        {
            if (args == null) throw new ArgumentNullException(nameof(args));
            TokenList input = args.Tokens;
            int pos = input?.Position ?? 0;
            if (input == null || pos >= input.Count)
            {
                errNr = ErrNothingToParse;
                return null;
            }
            if (input.Skip(pos).Any(t => t.Typ == STTokenType.Unknown))
            {
                errNr = ErrUnknownToken;
                return null;
            }

            var output = new TokenList();
            errNr = ParseVariable(input, ref pos, output);
            if (errNr == ErrNone && pos < input.Count)
            {
                errNr = ErrUnexpectedToken;
            }
            return errNr == ErrNone ? output : null;
        }

        /// <summary>Builds the expression tree from the postfix tokens of ParseExpression.</summary>
        /// <param name="program">Program unit owning the expression; variable expressions do not need it.</param>
        public bool CreateExpressionTree(STIdentifier program, TokenList parsed, ParserArguments args, out ExpressionNode tree)
        {
            tree = null;
            if (parsed == null)
            {
                return false;
            }

            var stack = new Stack<ExpressionNode>();
            foreach (STToken token in parsed)
            {
                switch (token.Typ)
                {
                    case STTokenType.AnyName:
                    case STTokenType.AnyNumber:
                        stack.Push(new ExpressionNode(token));
                        break;

                    case STTokenType.Dot:
                        if (stack.Count < 2) return false;
                        ExpressionNode member = stack.Pop();
                        ExpressionNode owner = stack.Pop();
                        if (member.Data.Typ != STTokenType.AnyName || !IsVariable(owner)) return false;
                        stack.Push(new ExpressionNode(token, new[] { owner, member }));
                        break;

                    case STTokenType.Index:
                        if (token.OperandCount < 2 || stack.Count < token.OperandCount) return false;
                        var operands = new ExpressionNode[token.OperandCount];
                        for (int i = operands.Length - 1; i >= 0; i--)
                        {
                            operands[i] = stack.Pop();
                        }
                        if (!IsVariable(operands[0]) || operands.Skip(1).Any(n => n.Data.Typ != STTokenType.AnyNumber && n.Data.Typ != STTokenType.AnyName)) return false;
                        stack.Push(new ExpressionNode(token, operands));
                        break;

                    default:
                        return false;
                }
            }

            if (stack.Count != 1 || !IsVariable(stack.Peek()))
            {
                return false;
            }
            tree = stack.Pop();
            return true;
        }

        private static int ParseVariable(TokenList input, ref int pos, TokenList output)
        {
            if (!Take(input, ref pos, STTokenType.AnyName, output)) return ErrNameExpected;
            while (pos < input.Count)
            {
                STToken op = input[pos];
                if (op.Typ == STTokenType.Dot)
                {
                    pos++;
                    if (!Take(input, ref pos, STTokenType.AnyName, output)) return ErrNameExpected;
                    output.Add(new STToken(".", STTokenType.Dot, op.Line, op.Column));
                }
                else if (op.Typ == STTokenType.LeftBracket)
                {
                    pos++;
                    int count = 0;
                    do
                    {
                        if (!Take(input, ref pos, STTokenType.AnyNumber, output) && !Take(input, ref pos, STTokenType.AnyName, output)) return ErrNumberExpected;
                        count++;
                    }
                    while (Take(input, ref pos, STTokenType.Comma, null));
                    if (!Take(input, ref pos, STTokenType.RightBracket, null)) return ErrBracketExpected;
                    output.Add(new STToken("[]", STTokenType.Index, op.Line, op.Column, count + 1));
                }
                else
                {
                    break;
                }
            }
            return ErrNone;
        }

        /// <summary>Consumes the next token if it has the given type, copying it to output when output is given.</summary>
        private static bool Take(TokenList input, ref int pos, STTokenType typ, TokenList output)
        {
            if (pos >= input.Count || input[pos].Typ != typ)
            {
                return false;
            }
            output?.Add(input[pos]);
            pos++;
            return true;
        }

        private static bool IsVariable(ExpressionNode node) =>
            node.Data.Typ == STTokenType.AnyName || node.Data.Typ == STTokenType.Dot || node.Data.Typ == STTokenType.Index;

        private static bool TryParseVersion(string text, out decimal value) =>
            decimal.TryParse(text, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
                CultureInfo.InvariantCulture, out value);
    }
}
