namespace Algol60Core.Syntax;

internal abstract record AlgolExpression(int Line, int Column);
internal sealed record AlgolNumber(string Text, int AtLine, int AtColumn) : AlgolExpression(AtLine, AtColumn);
internal sealed record AlgolVariable(string Name, int AtLine, int AtColumn) : AlgolExpression(AtLine, AtColumn);
internal sealed record AlgolUnary(string Operator, AlgolExpression Operand, int AtLine, int AtColumn) : AlgolExpression(AtLine, AtColumn);
internal sealed record AlgolBinary(AlgolExpression Left, string Operator, AlgolExpression Right, int AtLine, int AtColumn) : AlgolExpression(AtLine, AtColumn);
