/*
 * Records for the ALGOL syntax tree: statements carry a source line and column, and a program is
 * declarations followed by statements.
 */
namespace Algol60Core.Syntax;

internal enum AlgolType { Integer, Real }

internal abstract record AlgolNode(int Line, int Column);
internal abstract record AlgolStatement(int Line, int Column) : AlgolNode(Line, Column);
internal sealed record AlgolAssignment(string Name, AlgolExpression Value, int AtLine, int AtColumn) : AlgolStatement(AtLine, AtColumn);
/// <summary>
/// Unlike statements, this is not an AlgolNode.
/// </summary>
internal sealed record AlgolDeclaration(AlgolType Type, IReadOnlyList<string> Names, int Line, int Column);
internal sealed record AlgolProgram(IReadOnlyList<AlgolDeclaration> Declarations, IReadOnlyList<AlgolStatement> Statements);
