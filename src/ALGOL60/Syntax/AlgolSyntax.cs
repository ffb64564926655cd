namespace Algol60Core.Syntax;

internal enum AlgolType { Integer, Real }
