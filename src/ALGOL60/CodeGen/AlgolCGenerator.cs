/*
 * Turns a parsed ALGOL program into the text of one C main function. Declarations become C
 * variable declarations, and EmitStatements then writes the statements, recursing into if branches
 * and blocks one indent deeper. The integer-typed names are collected once and passed down, so
 * assignments to them are rounded at any depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Algol60Core.Syntax;

namespace Algol60Core.CodeGen;

internal static class AlgolCGenerator
{
    public static string Generate(AlgolProgram program)
    {
        var output = new StringBuilder("int main(void)\n{\n");
        foreach (var declaration in program.Declarations)
        {
            // Integer maps to int and anything else to double, so integer i, J becomes int alg_i,
            // alg_j;
            output.Append("    ").Append(declaration.Type == AlgolType.Integer ? "int" : "double").Append(' ').AppendJoin(", ", declaration.Names.Select(ToCName)).AppendLine(";");
        }
        // The set ignores case, matching ToCName's lowercasing.
        EmitStatements(output, program.Statements, 1, program.Declarations.Where(d => d.Type == AlgolType.Integer).SelectMany(d => d.Names).ToHashSet(StringComparer.OrdinalIgnoreCase));
        output.Append("    return 0;\n}\n");
        return output.ToString();
    }

    private static void EmitStatements(StringBuilder output, IReadOnlyList<AlgolStatement> statements, int depth, ISet<string> integers)
    {
        foreach (var statement in statements)
        {
            var indent = new string(' ', depth * 4);
            if (statement is AlgolAssignment assignment)
            {
                // floor(x + 0.5) rounds to nearest: 2.5 gives 3, and -2.5 gives -2.
                output.Append(indent).Append(ToCName(assignment.Name)).Append(" = ").Append(integers.Contains(assignment.Name) ? $"(int)floor({Expression(assignment.Value)} + 0.5)" : Expression(assignment.Value)).AppendLine(";");
            }
            else if (statement is AlgolPrint print)
            {
                // The cast lets integer and real values share one number printer.
                output.Append(indent).Append("rb_console_write_number((double)(").Append(Expression(print.Value)).AppendLine("));");
                output.Append(indent).AppendLine("rb_console_newline();");
            }
            else if (statement is AlgolIf conditional)
            {
                output.Append(indent).Append("if (").Append(Expression(conditional.Condition)).AppendLine(") {");
                // Then and Else are single statements, wrapped in one-item lists so they can reuse
                // this loop.
                EmitStatements(output, [conditional.Then], depth + 1, integers);
                if (conditional.Else is not null)
                {
                    output.Append(indent).AppendLine("} else {");
                    EmitStatements(output, [conditional.Else], depth + 1, integers);
                }
                output.Append(indent).AppendLine("}");
            }
            else if (statement is AlgolBlock block)
            {
                output.Append(indent).AppendLine("{");
                EmitStatements(output, block.Statements, depth + 1, integers);
                output.Append(indent).AppendLine("}");
            }
        }
    }

    /// <summary>
    /// Parenthesizing every operator node keeps C precedence from regrouping the tree, and literals
    /// keep their source text.
    /// </summary>
    private static string Expression(AlgolExpression expression) => expression switch
    {
        AlgolNumber number => number.Value,
        AlgolVariable variable => ToCName(variable.Name),
        AlgolUnary unary => "(" + unary.Operator + Expression(unary.Operand) + ")",
        AlgolBinary binary => $"({Expression(binary.Left)} {COperator(binary.Operator)} {Expression(binary.Right)})",
        _ => throw new InvalidOperationException("Unknown ALGOL expression node.")
    };

    /// <summary>
    /// The cast forces real division: 7 / 2 emits (7 / (double) 2), giving 3.5.
    /// </summary>
    private static string COperator(string op) => op switch { "=" => "==", "/" => "/ (double)", "<>" or "!=" => "!=", _ => op };
    /// <summary>
    /// For example, Count becomes alg_count; the prefix keeps names clear of C keywords.
    /// </summary>
    private static string ToCName(string name) => "alg_" + name.ToLowerInvariant();
}
