/*
 * Wraps a diagnostic record of message, line, column and severity in an exception whose message is
 * the diagnostic's text.
 */
namespace LanguageCore;

internal sealed record LanguageDiagnostic(string Message, int Line, int Column, string Severity);

internal sealed class LanguageSyntaxException(LanguageDiagnostic diagnostic) : Exception(diagnostic.Message)
{
    public LanguageDiagnostic Diagnostic { get; } = diagnostic;
}
