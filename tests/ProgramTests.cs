/*
 * Drives Program.Main as the command-line entry point, checking its exit codes and console text.
 * It then compiles the generated C with the system cc and runs the result to confirm the program's
 * output. Start writes the given lines to a fresh temporary file, swaps the process-wide console
 * writers for string buffers and calls Main. With no lines, Start passes no argument, which hits
 * the usage path. Run starts an external process and fails the test on a nonzero exit.
 */
using System.Diagnostics;
using Xunit;

namespace Algol60Core.Tests;

public class ProgramTests
{
    private static (int Exit, string Out, string Error, string File) Start(params string[] source)
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "test.alg");
        File.WriteAllLines(file, source);
        var (output, error) = (new StringWriter(), new StringWriter());
        Console.SetOut(output);
        Console.SetError(error);
        // An empty source list passes an empty argument array, so the test can reach the usage
        // path with exit code 2.
        var exit = Program.Main(source.Length == 0 ? [] : [file]);
        return (exit, output.ToString(), error.ToString(), file);
    }

    [Fact]
    public void StartWritesTheCOrReportsTheError()
    {
        var valid = Start("BEGIN INTEGER n;", "n := 2; PRINT(n * 3) END");
        Assert.Equal((0, ""), (valid.Exit, valid.Error));
        Assert.Contains("int main(void)\n{\n    int alg_n;\n    alg_n = (int)floor(2 + 0.5);\n", valid.Out);

        var invalid = Start("BEGIN INTEGER n;", "m := 2 END");
        Assert.Equal((1, "", $"{invalid.File}(2,1): Error: 'm' has not been declared.\n"), (invalid.Exit, invalid.Out, invalid.Error));

        Assert.Equal(2, Start().Exit);
    }

    [Theory]
    [InlineData("BEGIN PRINT(1 ? 2) END", "(1,15): Error: Unsupported character '?'.")]
    [InlineData("BEGIN PRINT(1) END END", "(1,20): Error: Unexpected text after the outer END.")]
    [InlineData("BEGIN REAL x; x := 1 < 2 END", "(1,22): Error: Relational operators are supported only in IF conditions.")]
    public void StartRejectsLexicalSyntaxAndStaticErrors(string source, string report)
    {
        var result = Start(source);
        Assert.Equal((1, "", result.File + report + "\n"), (result.Exit, result.Out, result.Error));
    }

    [Fact]
    public void TranslatedProgramRunsWithTheRuntime()
    {
        var result = Start(
            "BEGIN INTEGER i; REAL x;",
            "  i := 4; x := i * 2.5 + 1.5;",
            "  IF x > 10 THEN PRINT(x) ELSE PRINT(0); OUT(x * 100000);",
            "  IF i <> 4 THEN OUT(1) ELSE BEGIN OUT(-i); BEGIN PRINT(i + 1) END END;",
            "  i := -x / 4; PRINT(i / 8)",
            "END");
        var c = Path.ChangeExtension(result.File, ".c");
        var binary = Path.ChangeExtension(result.File, null);
        File.WriteAllText(c, result.Out);
        // -include injects the runtime source, copied beside the test binaries, ahead of the
        // generated file, and -lm links the math library that floor needs.
        Assert.Equal("", Run("cc", "-include", Path.Combine(AppContext.BaseDirectory, "rb_console.c"), c, "-o", binary, "-lm"));
        // Trace: i=4, x=4*2.5+1.5=11.5 prints 11.5, and OUT(x*100000) gives 1150000. i<>4 is
        // false, so -4 and 5 follow. i := -11.5/4 = -2.875 rounds to floor(-2.375) = -3, and -3/8
        // prints -0.375.
        Assert.Equal("11.5\n1150000\n-4\n5\n-0.375\n", Run(binary));
    }

    private static string Run(string command, params string[] arguments)
    {
        // Standard output is read to its end before waiting, so a full pipe cannot stall the child
        // while the test blocks on exit.
        using var process = Process.Start(new ProcessStartInfo(command, arguments) { RedirectStandardOutput = true })!;
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        return output;
    }
}
