/*
 * Conditional statement node; Else may be null, so consumers must handle a missing branch.
 */
namespace Algol60Core.Syntax;

internal sealed record class AlgolIf(AlgolExpression Condition, AlgolStatement Then, AlgolStatement? Else, int AtLine, int AtColumn) : AlgolStatement(AtLine, AtColumn)
{
}
