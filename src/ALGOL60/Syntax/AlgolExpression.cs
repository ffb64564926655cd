/*
 * Abstract base for expression nodes, passing source line and column upward.
 */
namespace Algol60Core.Syntax;

internal abstract record class AlgolExpression(int Line, int Column) : AlgolNode(Line, Column)
{
}
