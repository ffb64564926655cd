/*
 * Checks the lexer, parser and generator chain end to end on in-memory source strings, comparing
 * the emitted C text exactly or by substring. Compile runs the three stages in order. Print wraps
 * one expression in a block declaring a, b and c, then picks out the single generated line that
 * prints it. The failure cases compare the whole diagnostic record, so message text, line, column
 * and the Error severity must all match.
 */
using Algol60Core.CodeGen;
using Algol60Core.Lexing;
using Algol60Core.Parsing;
using LanguageCore;
using Xunit;

namespace Algol60Core.Tests;

public class CompilerTests
{
    private static string Compile(string source) => AlgolCGenerator.Generate(AlgolParser.Parse(AlgolLexer.Lex(source)));

    private static string Print(string expression) => Compile($"BEGIN INTEGER a, b, c; PRINT({expression}) END").Split('\n')[3].Trim();

    [Fact]
    public void TranslatesDeclarationsAndStatementsInOrder()
    {
        // The expected text shows an INTEGER assignment rounding through floor(value + 0.5), while
        // a REAL assignment keeps the expression as written. Each PRINT or OUT expands to a number
        // write followed by a newline.
        var c = Compile("BEGIN\n  INTEGER i, j;\n  REAL x;\n  i := 12; x := 2.5 * .5 + 1.5E3;\n  PRINT(i);\n  OUT(x)\nEND.");
        Assert.Equal(
            "int main(void)\n{\n    int alg_i, alg_j;\n    double alg_x;\n    alg_i = (int)floor(12 + 0.5);\n    alg_x = ((2.5 * .5) + 1.5E3);\n" +
            "    rb_console_write_number((double)(alg_i));\n    rb_console_newline();\n" +
            "    rb_console_write_number((double)(alg_x));\n    rb_console_newline();\n    return 0;\n}\n", c);
    }

    [Theory]
    [InlineData("a - b - c", "((alg_a - alg_b) - alg_c)")]
    [InlineData("a + b * c / 2", "(alg_a + ((alg_b * alg_c) / (double) 2))")]
    [InlineData("-(a + b) * +c", "((-(alg_a + alg_b)) * (+alg_c))")]
    public void ExpressionsKeepPrecedenceAssociativityAndSign(string expression, string c) =>
        Assert.Equal($"rb_console_write_number((double)({c}));", Print(expression));

    [Theory]
    [InlineData("=", "==")]
    [InlineData("<>", "!=")]
    [InlineData("!=", "!=")]
    [InlineData(">=", ">=")]
    public void RelationsAreWrittenAsC(string relation, string c) =>
        Assert.Contains($"if ((alg_a {c} 1)) {{", Compile($"BEGIN INTEGER a; IF a {relation} 1 THEN a := 0 END"));

    [Fact]
    public void IfElseAndNestedBlocksNestInTheC()
    {
        var c = Compile("BEGIN INTEGER a; IF a < 1 THEN BEGIN a := 1; PRINT(a) END ELSE a := 2; IF a > 1 THEN a := 3 END");
        Assert.Contains(
            "    if ((alg_a < 1)) {\n        {\n            alg_a = (int)floor(1 + 0.5);\n            rb_console_write_number((double)(alg_a));\n" +
            "            rb_console_newline();\n        }\n    } else {\n        alg_a = (int)floor(2 + 0.5);\n    }\n" +
            "    if ((alg_a > 1)) {\n        alg_a = (int)floor(3 + 0.5);\n    }\n    return 0;", c);
    }

    [Fact]
    public void CommentsAndWordsIgnoreCase()
    {
        // The % comment runs to the next semicolon, so 'PRINT(oops' is skipped. Identifiers are
        // folded to lower case, which makes Count, COUNT and count one variable.
        var c = Compile("begin integer Count; % a comment; PRINT(oops\n  COUNT := 1;\n  Print(count) End");
        Assert.Contains("int alg_count;\n    alg_count = (int)floor(1 + 0.5);\n    rb_console_write_number((double)(alg_count));", c);
    }

    [Theory]
    [InlineData("BEGIN INTEGER a;\n a : 1 END", 2, 4, "Assignment operator must be ':='.")]
    [InlineData("BEGIN INTEGER a; IF a ! 1 THEN a := 1 END", 1, 23, "Use '!=' or '<>' for inequality.")]
    [InlineData("BEGIN PRINT(1.5E+) END", 1, 13, "Numeric exponent requires at least one digit.")]
    [InlineData("BEGIN PRINT(#) END", 1, 13, "Unsupported character '#'.")]
    [InlineData("INTEGER a; a := 1 END", 1, 1, "An outer BEGIN is required.")]
    [InlineData("BEGIN PRINT(1);", 1, 1, "Expected END before end of source.")]
    [InlineData("BEGIN PRINT(1) PRINT(2) END", 1, 16, "Statements must be separated by semicolons.")]
    [InlineData("BEGIN PRINT(1) END. PRINT(2)", 1, 21, "Unexpected text after the outer END.")]
    [InlineData("BEGIN INTEGER a; IF a < a < 1 THEN a := 1 END", 1, 27, "Chained comparisons are not supported.")]
    [InlineData("BEGIN PRINT 1 END", 1, 13, "PRINT and OUT use the form PRINT(expression) or OUT(expression).")]
    [InlineData("BEGIN INTEGER a; IF a < 1 THEN b := a END", 1, 32, "'b' has not been declared.")]
    [InlineData("BEGIN INTEGER a;\n REAL b, A; a := 1 END", 2, 2, "'A' is declared more than once.")]
    [InlineData("BEGIN INTEGER a; a := 1 + (a = 1) END", 1, 30, "Relational operators are supported only in IF conditions.")]
    [InlineData("BEGIN INTEGER a; IF a + 1 THEN a := 1 END", 1, 18, "IF requires a single relational comparison.")]
    public void RejectsWithLineAndColumn(string source, int line, int column, string message) =>
        Assert.Equal(new LanguageDiagnostic(message, line, column, "Error"), Assert.Throws<LanguageSyntaxException>(() => Compile(source)).Diagnostic);
}
