/*
 * Statement node wrapping a single expression value, with its source position.
 */
namespace Algol60Core.Syntax;

internal sealed record class AlgolPrint(AlgolExpression Value, int AtLine, int AtColumn) : AlgolStatement(AtLine, AtColumn)
{
}
