/*
 * Reads one source file and runs it through lexing, parsing and C generation, then writes the C to
 * standard output. A syntax exception from any stage becomes a path(line,column) report on
 * standard error.
 */
using Algol60Core.CodeGen;
using Algol60Core.Lexing;
using Algol60Core.Parsing;
using LanguageCore;

namespace Algol60Core;

internal static class Program
{
    public static int Main(string[] args)
    {
        if (args is not [var path])
        {
            Console.Error.WriteLine("usage: dotnet run --project src -- FILE.alg");
            // Exit code 2 means a wrong argument count, 1 a reported source error and 0 success.
            return 2;
        }
        try
        {
            Console.Out.Write(AlgolCGenerator.Generate(AlgolParser.Parse(AlgolLexer.Lex(File.ReadAllText(path)))));
            return 0;
        }
        catch (LanguageSyntaxException exception)
        {
            var diagnostic = exception.Diagnostic;
            Console.Error.WriteLine($"{path}({diagnostic.Line},{diagnostic.Column}): {diagnostic.Severity}: {diagnostic.Message}");
            return 1;
        }
    }
}
