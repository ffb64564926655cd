/*
 * Syntax node for a binary operation: two operands, operator text and source position.
 */
namespace Algol60Core.Syntax;

internal sealed record AlgolBinary(AlgolExpression Left, string Operator, AlgolExpression Right, int AtLine, int AtColumn) : AlgolExpression(AtLine, AtColumn);
