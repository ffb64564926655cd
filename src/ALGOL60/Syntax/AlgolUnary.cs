/*
 * Expression node pairing an operator string with exactly one operand expression.
 */
namespace Algol60Core.Syntax;

internal sealed record class AlgolUnary(string Operator, AlgolExpression Operand, int AtLine, int AtColumn) : AlgolExpression(AtLine, AtColumn)
{
}
