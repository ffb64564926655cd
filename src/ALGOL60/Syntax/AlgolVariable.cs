/*
 * Expression node carrying only a name string and its source position.
 */
namespace Algol60Core.Syntax;

internal sealed record class AlgolVariable(string Name, int AtLine, int AtColumn) : AlgolExpression(AtLine, AtColumn)
{
}
