/*
 * Token categories for ALGOL source: names, numbers, assignment, arithmetic, punctuation and
 * comparison operators, plus End.
 */
namespace Algol60Core.Lexing;

internal enum AlgolTokenKind
{
    Identifier,
    Number,
    Assign,
    Plus,
    Minus,
    Star,
    Slash,
    LeftParen,
    RightParen,
    Comma,
    Semicolon,
    Period,
    Equal,
    NotEqual,
    Less,
    LessEqual,
    Greater,
    GreaterEqual,
    End,
}
