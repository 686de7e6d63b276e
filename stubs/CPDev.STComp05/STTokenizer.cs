// Stand-in for the outside CPDev.STComp05 compiler library, written from what ObleDex calls.
// Splits Structured Text variable expressions into names, numbers and punctuation.

using System;

namespace CPDev.STComp05
{
    public class STTokenizer
    {
        private readonly int tabSize;

        /// <param name="tabSize">Columns a tab character advances; used for token column numbers.</param>
        public STTokenizer(int tabSize)
        {
            this.tabSize = Math.Max(1, tabSize);
        }

        /// <summary>
        /// Never fails: a character that starts no token, or a number glued to letters such as
        /// "1a", becomes an Unknown token that the parser rejects.
        /// </summary>
        public TokenList TokenizeSTStream(char[] text, int line)
        {
            var tokens = new TokenList();
            if (text == null)
            {
                return tokens;
            }

            int i = 0;
            int column = 1;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\t')
                {
                    column += tabSize - (column - 1) % tabSize;
                    i++;
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    column++;
                    i++;
                    continue;
                }

                int start = i;
                STTokenType typ;
                if (IsNameStart(c))
                {
                    while (i < text.Length && IsNamePart(text[i])) i++;
                    typ = STTokenType.AnyName;
                }
                else if (IsDigit(c))
                {
                    while (i < text.Length && IsDigit(text[i])) i++;
                    typ = STTokenType.AnyNumber;
                    if (i < text.Length && IsNamePart(text[i]))
                    {
                        while (i < text.Length && IsNamePart(text[i])) i++;
                        typ = STTokenType.Unknown;
                    }
                }
                else
                {
                    i++;
                    switch (c)
                    {
                        case '.': typ = STTokenType.Dot; break;
                        case ',': typ = STTokenType.Comma; break;
                        case '[': typ = STTokenType.LeftBracket; break;
                        case ']': typ = STTokenType.RightBracket; break;
                        default: typ = STTokenType.Unknown; break;
                    }
                }

                tokens.Add(new STToken(new string(text, start, i - start), typ, line, column));
                column += i - start;
            }
            return tokens;
        }

        private static bool IsDigit(char c) => c >= '0' && c <= '9';
        private static bool IsNameStart(char c) => c == '_' || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
        private static bool IsNamePart(char c) => IsNameStart(c) || IsDigit(c);
    }
}
