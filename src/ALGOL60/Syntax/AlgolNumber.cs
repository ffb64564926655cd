/*
 * Numeric literal node keeping its source text as an unparsed string.
 */
namespace Algol60Core.Syntax;

internal sealed record class AlgolNumber(string Value, int AtLine, int AtColumn) : AlgolExpression(AtLine, AtColumn)
{
}
