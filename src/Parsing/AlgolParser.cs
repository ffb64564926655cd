/*
 * Builds an AlgolProgram from the lexer's tokens by recursive descent, then runs a separate
 * validation pass over the finished tree. The nested Parser moves a single cursor through the
 * list, reading the outer BEGIN, a leading run of INTEGER/REAL declarations, then
 * semicolon-separated statements, with expressions parsed by precedence climbing. Validation then
 * checks that each declared name is unique, that each used name is declared, and that relations
 * appear only as the top operator of an IF condition. Errors from either stage throw
 * LanguageSyntaxException at a source position.
 */
using Algol60Core.Lexing;
using Algol60Core.Syntax;
using LanguageCore;

namespace Algol60Core.Parsing;

internal static class AlgolParser
{
    /// <summary>
    /// Parsing runs before validation, so a syntax error is reported before any declaration or
    /// IF-shape problem.
    /// </summary>
    public static AlgolProgram Parse(IReadOnlyList<AlgolToken> tokens)
    {
        var program = new Parser(tokens).ParseProgram();
        Validate(program);
        return program;
    }

    // Static analysis at parse time: declarations and IF/THEN shape.
    private static void Validate(AlgolProgram program)
    {
        // The set is case-insensitive, so 'x' and 'X' are one variable; a name repeated within one
        // declaration or across two fails at the later declaration's type keyword.
        var declared = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var declaration in program.Declarations)
            foreach (var name in declaration.Names)
                if (!declared.Add(name))
                    Fail($"'{name}' is declared more than once.", declaration.Line, declaration.Column);

        foreach (var statement in program.Statements)
            ValidateStatement(statement, declared);
    }

    private static void ValidateStatement(AlgolStatement statement, IReadOnlySet<string> symbols)
    {
        switch (statement)
        {
            case AlgolAssignment assignment:
                RequireDeclared(assignment.Name, assignment.Line, assignment.Column, symbols);
                ValidateExpression(assignment.Value, symbols);
                break;
            case AlgolPrint output:
                ValidateExpression(output.Value, symbols);
                break;
            case AlgolIf conditional:
                // The condition must be a binary node whose own operator is relational.
                // Parentheses leave no node, so '(a < b)' passes, while 'a + (b < c)' fails here
                // because its top operator is '+'. The operands then go through
                // ValidateExpression, which rejects any further relation, so '(a < b) < c' fails
                // there.
                if (conditional.Condition is not AlgolBinary condition || !IsRelation(condition.Operator))
                    throw new LanguageSyntaxException(new LanguageDiagnostic("IF requires a single relational comparison.", conditional.Line, conditional.Column, "Error"));

                ValidateExpression(condition.Left, symbols);
                ValidateExpression(condition.Right, symbols);
                ValidateStatement(conditional.Then, symbols);
                if (conditional.Else is not null) ValidateStatement(conditional.Else, symbols);
                break;
            case AlgolBlock block:
                // Nested blocks are checked against the same program-wide symbol set; blocks have
                // no declarations of their own.
                foreach (var nested in block.Statements)
                    ValidateStatement(nested, symbols);
                break;
        }
    }

    private static void ValidateExpression(AlgolExpression expression, IReadOnlySet<string> symbols)
    {
        switch (expression)
        {
            case AlgolVariable variable:
                RequireDeclared(variable.Name, variable.Line, variable.Column, symbols);
                break;
            case AlgolUnary unary:
                ValidateExpression(unary.Operand, symbols);
                break;
            case AlgolBinary binary:
                // A relation reached here lies outside the top level of an IF condition, for
                // example in an assignment, in PRINT, or inside an IF operand.
                if (IsRelation(binary.Operator))
                    Fail("Relational operators are supported only in IF conditions.", binary.Line, binary.Column);
                ValidateExpression(binary.Left, symbols);
                ValidateExpression(binary.Right, symbols);
                break;
        }
    }

    private static bool IsRelation(string op) => op is "=" or "<>" or "!=" or "<" or "<=" or ">" or ">=";

    private static void RequireDeclared(string name, int line, int column, IReadOnlySet<string> symbols)
    {
        if (!symbols.Contains(name)) Fail($"'{name}' has not been declared.", line, column);
    }

    [System.Diagnostics.CodeAnalysis.DoesNotReturn]
    private static void Fail(string message, int line, int column)
        => throw new LanguageSyntaxException(new LanguageDiagnostic(message, line, column, "Error"));

    private sealed class Parser(IReadOnlyList<AlgolToken> tokens)
    {
        private int _position;
        /// <summary>
        /// Reading past the end keeps returning the last token, the lexer's End sentinel, so
        /// lookahead stays in range as long as the list is non-empty.
        /// </summary>
        private AlgolToken Current => tokens[Math.Min(_position, tokens.Count - 1)];

        public AlgolProgram ParseProgram()
        {
            ExpectWord("BEGIN", "An outer BEGIN is required.");
            var declarations = new List<AlgolDeclaration>();
            // Type declarations may be repeated; separator discipline is
            // checked as both sequences are parsed in ALGOL order.
            while (PeekWord("INTEGER") || PeekWord("REAL"))
            {
                var type = Current;
                _position++;
                // Only INTEGER or REAL can reach here, so any text other than INTEGER means REAL.
                AlgolType declaredType = type.Text.Equals("INTEGER", StringComparison.OrdinalIgnoreCase) ? AlgolType.Integer : AlgolType.Real;
                var names = new List<string> { Expect(AlgolTokenKind.Identifier, "Variable name expected after type declaration.").Text };
                while (Match(AlgolTokenKind.Comma))
                    names.Add(Expect(AlgolTokenKind.Identifier, "Variable name expected after comma.").Text);

                Expect(AlgolTokenKind.Semicolon, "Declarations must end with ';'.");
                declarations.Add(new AlgolDeclaration(declaredType, names, type.Line, type.Column));
            }

            var statements = ParseStatementSequence("END");
            ExpectWord("END", "The outer block is missing END.");
            // The final period is optional, but nothing except the End sentinel may follow.
            Match(AlgolTokenKind.Period);
            if (Current.Kind != AlgolTokenKind.End) Error("Unexpected text after the outer END.");
            return new AlgolProgram(declarations, statements);
        }

        // Separator discipline: statements are separated by ';',
        // END/ELSE terminate. Used for block bodies.
        private List<AlgolStatement> ParseStatementSequence(string terminator)
        {
            var statements = new List<AlgolStatement>();
            // A ';' before the terminator is allowed, so 'x := 1; END' and an empty 'BEGIN END'
            // both parse. Stopping at ELSE returns without consuming it; in 'IF a < b THEN x := 1;
            // ELSE y := 2' the stray ELSE makes the caller's ExpectWord("END") fail, because only
            // an ELSE directly after the THEN statement belongs to the IF.
            while (!PeekWord(terminator))
            {
                // Without this check the loop would spin on the End sentinel, which Current
                // returns indefinitely.
                if (Current.Kind == AlgolTokenKind.End) Error($"Expected {terminator} before end of source.");
                if (PeekWord("ELSE")) break;
                statements.Add(ParseStatement());
                if (!Match(AlgolTokenKind.Semicolon))
                {
                    if (PeekWord(terminator) || PeekWord("ELSE")) break;
                    Error("Statements must be separated by semicolons.");
                }
            }
            return statements;
        }

        private AlgolStatement ParseStatement()
        {
            // Keywords are matched case-insensitively on identifier text, so an identifier spelled
            // like a keyword is read as that keyword at the start of a statement.
            if (PeekWord("IF"))
            {
                return ParseIf();
            }

            if (PeekWord("BEGIN"))
            {
                var begin = Current;
                _position++;
                var statements = ParseStatementSequence("END");
                ExpectWord("END", "Nested BEGIN block is missing END.");
                return new AlgolBlock(statements, begin.Line, begin.Column);
            }

            if (PeekWord("PRINT") || PeekWord("OUT"))
            {
                var token = Current;
                _position++;
                Expect(AlgolTokenKind.LeftParen, "PRINT and OUT use the form PRINT(expression) or OUT(expression).");
                var value = ParseExpression();
                Expect(AlgolTokenKind.RightParen, "Expected ')' after output expression.");
                return new AlgolPrint(value, token.Line, token.Column);
            }

            var name = Expect(AlgolTokenKind.Identifier, "Expected assignment, PRINT, OUT, IF, or BEGIN.");
            Expect(AlgolTokenKind.Assign, "Assignments use ':='.");
            return new AlgolAssignment(name.Text, ParseExpression(), name.Line, name.Column);
        }

        private AlgolIf ParseIf()
        {
            var start = ExpectWord("IF", "IF expected.");
            var condition = ParseExpression();
            ExpectWord("THEN", "IF condition must be followed by THEN.");
            var thenStatement = ParseStatement();
            AlgolStatement? elseStatement = null;
            // A nested IF in the THEN branch takes the next ELSE first, so in 'IF a < b THEN IF c
            // < d THEN x := 1 ELSE x := 2' the ELSE belongs to the inner IF.
            if (MatchWord("ELSE")) elseStatement = ParseStatement();
            return new AlgolIf(condition, thenStatement, elseStatement, start.Line, start.Column);
        }

        // Relations bind loosest, below the additive tier.
        private AlgolExpression ParseExpression(int minimumPrecedence = 0)
        {
            var left = ParsePrimary();
            bool sawRelation = false;
            while (Precedence(Current.Kind) >= minimumPrecedence)
            {
                var operatorToken = Current;
                int tier = Precedence(operatorToken.Kind);
                // sawRelation is local to this call, and only calls at minimum 0 (top level or
                // inside parentheses) ever take a relation, so 'a < b < c' is caught here while
                // '(a < b) < c' gets past the parser and is rejected by validation.
                if (tier == 1 && sawRelation) Error("Chained comparisons are not supported.");
                _position++;
                // For 'a - b - c' the inner call at tier 3 stops at the second '-' (tier 2) and
                // returns only b, so this loop builds (a - b) - c; likewise 'a < b + c' becomes a
                // < (b + c).
                var right = ParseExpression(tier + 1); // left-associative, no comparison chain
                left = new AlgolBinary(left, Operator(operatorToken), right, operatorToken.Line, operatorToken.Column);
                sawRelation |= tier == 1;
            }
            return left;
        }

        // Primary expressions only — all binary operators are handled by the
        // precedence climber. Only unary + and − are consumed here.
        private AlgolExpression ParsePrimary()
        {
            var token = Current;
            // A unary sign applies to a single primary, so '-a * b' is (-a) * b, and signs may
            // stack as in '- -a'.
            if (Match(AlgolTokenKind.Plus)) return new AlgolUnary("+", ParsePrimary(), token.Line, token.Column);
            if (Match(AlgolTokenKind.Minus)) return new AlgolUnary("-", ParsePrimary(), token.Line, token.Column);
            // Parentheses produce no node of their own; the inner expression is returned directly.
            if (Match(AlgolTokenKind.LeftParen)) { var value = ParseExpression(); Expect(AlgolTokenKind.RightParen, "Expected ')'."); return value; }
            if (Match(AlgolTokenKind.Number)) return new AlgolNumber(token.Text, token.Line, token.Column);
            if (Match(AlgolTokenKind.Identifier)) return new AlgolVariable(token.Text, token.Line, token.Column);
            Error("Expected a number, variable, unary sign, or parenthesized expression.");
            return null!;
        }

        // Multiplying > adding > relations. No logical tier — the subset omits it.
        private static int Precedence(AlgolTokenKind kind) => kind switch
        {
            AlgolTokenKind.Equal or AlgolTokenKind.NotEqual or AlgolTokenKind.Less or
                AlgolTokenKind.LessEqual or AlgolTokenKind.Greater or AlgolTokenKind.GreaterEqual => 1,
            AlgolTokenKind.Plus or AlgolTokenKind.Minus => 2,
            AlgolTokenKind.Star or AlgolTokenKind.Slash => 3,
            _ => -1
        };

        private static string Operator(AlgolToken token) => token.Kind switch
        {
            AlgolTokenKind.Equal => "=",
            AlgolTokenKind.NotEqual => token.Text, // "!=" or "<>"
            AlgolTokenKind.Less => "<",
            AlgolTokenKind.LessEqual => "<=",
            AlgolTokenKind.Greater => ">",
            AlgolTokenKind.GreaterEqual => ">=",
            _ => token.Text,
        };

        private bool PeekWord(string word) => Current.Kind == AlgolTokenKind.Identifier && Current.Text.Equals(word, StringComparison.OrdinalIgnoreCase);
        private bool MatchWord(string word) { if (!PeekWord(word)) return false; _position++; return true; }
        /// <summary>
        /// ExpectWord and Expect return the token they consume; when the check fails, Error throws
        /// before the cursor moves.
        /// </summary>
        private AlgolToken ExpectWord(string word, string message) { if (!PeekWord(word)) Error(message); return tokens[_position++]; }
        private AlgolToken Expect(AlgolTokenKind kind, string message) { if (Current.Kind != kind) Error(message); return tokens[_position++]; }
        private bool Match(AlgolTokenKind kind) { if (Current.Kind != kind) return false; _position++; return true; }
        /// <summary>
        /// Errors are positioned at Current, so at end of input they point to the End sentinel's
        /// line, column 1.
        /// </summary>
        private void Error(string message) => throw new LanguageSyntaxException(new LanguageDiagnostic(message, Current.Line, Current.Column, "Error"));
    }
}
