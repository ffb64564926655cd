/*
 * Turns source text into a flat token list for AlgolParser, scanning each line left to right and
 * skipping whitespace and '%' comments. Each token keeps its exact text with a 1-based line and
 * column. Keywords are not recognized here; they come out as Identifier tokens and the parser
 * matches them by text. Malformed input throws LanguageSyntaxException at the offending position,
 * and a successful run always ends the list with an End token.
 */
using LanguageCore;

namespace Algol60Core.Lexing;

/// <summary>
/// Text is the exact slice of the source line, so NotEqual tokens keep '&lt;&gt;' or '!=' as
/// written; Line and Column are 1-based.
/// </summary>
internal sealed record AlgolToken(AlgolTokenKind Kind, string Text, int Line, int Column);

internal static class AlgolLexer
{
    public static IReadOnlyList<AlgolToken> Lex(string source)
    {
        ArgumentNullException.ThrowIfNull(source);
        var tokens = new List<AlgolToken>();
        // Normalizing CRLF and lone CR to LF first makes every line-break style count as one line,
        // so reported line numbers stay consistent; an empty source still yields one empty line.
        var lines = source.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n').Split('\n');
        for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
        {
            var line = lines[lineIndex];
            int position = 0;
            while (position < line.Length)
            {
                var current = line[position];
                if (char.IsWhiteSpace(current)) { position++; continue; }
                if (current == '%') break; // Comment to end of line.

                int column = position;
                if (char.IsAsciiLetter(current) || current == '_')
                {
                    position++;
                    while (position < line.Length && (char.IsAsciiLetterOrDigit(line[position]) || line[position] == '_')) position++;
                    tokens.Add(new AlgolToken(AlgolTokenKind.Identifier, line[column..position], lineIndex + 1, column + 1));
                    continue;
                }

                // A leading '.' starts a number only when a digit follows, so '.5' is a Number
                // while a lone '.' falls through to the Period case.
                if (char.IsAsciiDigit(current) || current == '.' && position + 1 < line.Length && char.IsAsciiDigit(line[position + 1]))
                {
                    position = ReadNumber(line, position, lineIndex + 1);
                    tokens.Add(new AlgolToken(AlgolTokenKind.Number, line[column..position], lineIndex + 1, column + 1));
                    continue;
                }

                AlgolTokenKind kind;
                switch (current)
                {
                    case ':':
                        position++;
                        // A lone ':' is rejected; ':=' is the only token that may begin with a
                        // colon.
                        if (position >= line.Length || line[position] != '=') Fail("Assignment operator must be ':='.", lineIndex + 1, column + 1);
                        position++;
                        kind = AlgolTokenKind.Assign;
                        break;
                    case '+': kind = AlgolTokenKind.Plus; position++; break;
                    case '-': kind = AlgolTokenKind.Minus; position++; break;
                    case '*': kind = AlgolTokenKind.Star; position++; break;
                    case '/': kind = AlgolTokenKind.Slash; position++; break;
                    case '(': kind = AlgolTokenKind.LeftParen; position++; break;
                    case ')': kind = AlgolTokenKind.RightParen; position++; break;
                    case ',': kind = AlgolTokenKind.Comma; position++; break;
                    case ';': kind = AlgolTokenKind.Semicolon; position++; break;
                    case '.': kind = AlgolTokenKind.Period; position++; break;

                    // Relational operators and the '!=' alias.
                    case '=': kind = AlgolTokenKind.Equal; position++; break;
                    // '<' can begin three tokens, '<=', '<>' (the other spelling of NotEqual) or
                    // plain '<', and the two-character form wins when it fits.
                    case '<':
                        position++;
                        if (position < line.Length && line[position] == '=') { position++; kind = AlgolTokenKind.LessEqual; }
                        else if (position < line.Length && line[position] == '>') { position++; kind = AlgolTokenKind.NotEqual; }
                        else kind = AlgolTokenKind.Less;
                        break;
                    case '>':
                        position++;
                        if (position < line.Length && line[position] == '=') { position++; kind = AlgolTokenKind.GreaterEqual; }
                        else kind = AlgolTokenKind.Greater;
                        break;
                    case '!':
                        // '!' is valid only as part of '!='.
                        position++;
                        if (position >= line.Length || line[position] != '=') Fail("Use '!=' or '<>' for inequality.", lineIndex + 1, column + 1);
                        position++; kind = AlgolTokenKind.NotEqual; break;
                    default:
                        Fail($"Unsupported character '{current}'.", lineIndex + 1, column + 1);
                        // Not reached, since Fail always throws.
                        return Array.Empty<AlgolToken>();
                }
                tokens.Add(new AlgolToken(kind, line[column..position], lineIndex + 1, column + 1));
            }
        }
        // The End sentinel sits on the last line at column 1; the parser depends on it, since its
        // Current property clamps to the final token.
        tokens.Add(new AlgolToken(AlgolTokenKind.End, string.Empty, lines.Length, 1));
        return tokens;
    }

    /// <summary>
    /// Returns the index just past a number: digits, an optional '.' with more digits, then an
    /// optional exponent of E or e, an optional sign and at least one digit. For '1.5e-3' it
    /// returns start + 6; for '3.' the trailing dot is part of the number, and '1e' fails.
    /// </summary>
    private static int ReadNumber(string line, int position, int lineNumber)
    {
        int start = position; bool digits = false;
        while (position < line.Length && char.IsAsciiDigit(line[position])) { position++; digits = true; }
        if (position < line.Length && line[position] == '.')
        {
            position++;
            while (position < line.Length && char.IsAsciiDigit(line[position])) { position++; digits = true; }
        }
        if (!digits) Fail("Malformed numeric literal.", lineNumber, start + 1);
        if (position < line.Length && (line[position] is 'E' or 'e'))
        {
            position++;
            if (position < line.Length && line[position] is '+' or '-') position++;
            int exponentDigits = position;
            while (position < line.Length && char.IsAsciiDigit(line[position])) position++;
            if (exponentDigits == position) Fail("Numeric exponent requires at least one digit.", lineNumber, start + 1);
        }
        return position;
    }

    /// <summary>
    /// Every lexer error becomes a LanguageSyntaxException whose diagnostic has severity "Error".
    /// </summary>
    private static void Fail(string message, int line, int column) => throw new LanguageSyntaxException(new LanguageDiagnostic(message, line, column, "Error"));
}
