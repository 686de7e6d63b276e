// Stand-in for the outside CPDev.STComp05 compiler library, written from what ObleDex calls.
// Token, tree, type and identifier classes used by the tokenizer and the parser.

using System;
using System.Collections.Generic;
using System.Linq;

namespace CPDev.STComp05
{
    public enum STTokenType
    {
        Unknown,
        AnyName,
        AnyNumber,
        Dot,
        Comma,
        LeftBracket,
        RightBracket,
        /// <summary>The "[]" operator emitted by the parser; it takes the indexed thing and the indexes.</summary>
        Index
    }

    public class STToken
    {
        public STToken(string tekst, STTokenType typ, int line, int column, int operandCount = 0)
        {
            Tekst = tekst;
            Typ = typ;
            Line = line;
            Column = column;
            OperandCount = operandCount;
        }

        public string Tekst { get; }
        public STTokenType Typ { get; }
        public int Line { get; }
        public int Column { get; }
        /// <summary>Number of operands of an Index operator token; 0 for other tokens.</summary>
        public int OperandCount { get; }

        public override string ToString() => Tekst;
    }

    public class TokenList : List<STToken>
    {
        /// <summary>Index of the token the parser starts from.</summary>
        internal int Position;

        /// <summary>Moves to the first token; false when there is nothing to parse.</summary>
        public bool AdjustToZeroItem()
        {
            Position = 0;
            return Count > 0;
        }
    }

    public class ExpressionNode
    {
        private readonly List<ExpressionNode> nodes;

        public ExpressionNode(STToken data, IEnumerable<ExpressionNode> children = null)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            nodes = children?.ToList() ?? new List<ExpressionNode>();
        }

        public STToken Data { get; }
        public IReadOnlyList<ExpressionNode> Nodes => nodes;
        public ExpressionNode FirstChildNode => nodes.Count > 0 ? nodes[0] : null;
        public ExpressionNode LastChildNode => nodes.Count > 0 ? nodes[nodes.Count - 1] : null;

        /// <summary>Depth of the deepest leaf below this node, counted from <paramref name="start"/>.</summary>
        public int GetTreeDepth(int start)
        {
            int depth = start;
            foreach (ExpressionNode child in nodes)
            {
                depth = Math.Max(depth, child.GetTreeDepth(start + 1));
            }
            return depth;
        }

        public override string ToString() =>
            nodes.Count == 0 ? Data.Tekst : Data.Tekst + "(" + string.Join(", ", nodes) + ")";
    }

    public enum AllocStatus
    {
        NotAllocated,
        Allocated
    }

    public abstract class STAbstractType
    {
        protected STAbstractType(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public AllocStatus fAllocated = AllocStatus.NotAllocated;
        /// <summary>Size in bytes; meaningful only when <see cref="fAllocated"/> is Allocated.</summary>
        public int fAllocSize;
    }

    public class STElementaryType : STAbstractType
    {
        public STElementaryType(string name) : base(name)
        {
        }
    }

    /// <summary>Global name space; names are looked up regardless of case.</summary>
    public class STGlobalRoot
    {
        private readonly Dictionary<string, object> names = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal IEnumerable<STAbstractType> Types => names.Values.OfType<STAbstractType>();

        internal bool Add(string name, object item)
        {
            if (names.ContainsKey(name))
            {
                return false;
            }
            names.Add(name, item);
            return true;
        }

        /// <summary>Returns the type called <paramref name="name"/>, or null with a non-zero errVal.</summary>
        public object QueryGlobalNameType(string name, out int errVal)
        {
            object item;
            if (name != null && names.TryGetValue(name.Trim(), out item) && item is STAbstractType)
            {
                errVal = 0;
                return item;
            }
            errVal = 1;
            return null;
        }
    }

    public class SrcCodeInfo
    {
        public enum SourceType
        {
            Program,
            FunctionBlock,
            Function,
            Expression
        }

        public SrcCodeInfo(SourceType type)
        {
            Type = type;
        }

        public SourceType Type { get; }
    }

    public class STIdentifier
    {
        public string Nazwa;
        public int fSrcLineOffset;
        public SrcCodeInfo fSourceCodeInfo;
    }

    public class STProgram : STIdentifier
    {
    }
}
