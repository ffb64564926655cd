/*
 * Syntax-tree statement holding an ordered list of nested statements and its source line and
 * column; record equality compares that list by reference, not by its elements.
 */
using System.Collections.Generic;

namespace Algol60Core.Syntax;

internal sealed record class AlgolBlock(IReadOnlyList<AlgolStatement> Statements, int AtLine, int AtColumn) : AlgolStatement(AtLine, AtColumn)
{
}
