/*
 * Drives Program.Run directly on a temporary folder that holds a package specification, its body
 * and an empty procedure. Console output is captured to check what each request opens, compiles,
 * debugs or selects. Because Main is not called, no service host is opened and exceptions reach
 * the tests.
 */
using System;
using System.IO;
using System.Linq;
using Devart.DbForge.Oracle;
using Devart.Shell;
using Xunit;

/// <summary>
/// Passes requests as the tool does, on a folder of .sql files.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Each run gets a fresh folder, so files from separate runs stay apart.
    /// </summary>
    private static readonly String Folder = Directory.CreateDirectory(Path.GetTempPath() + Guid.NewGuid()).FullName;

    static JobTests()
    {
        File.WriteAllText(Folder + "/S.K.Package.sql", "package S.K as\n procedure P;\n function F;\n procedure P(a date);");
        File.WriteAllText(Folder + "/S.K.PackageBody.sql", "package body S.K as\n procedure H;\n procedure P;\n procedure P(a date);");
        File.WriteAllText(Folder + "/S.A.Procedure.sql", "");
    }

    private static String Run(String command, params String[] args)
    {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // Data Source names the folder the object files are read from.
        Program.Run(new String[] { command, "Data Source=" + Folder }.Concat(args).ToArray());
        return output.ToString();
    }

    [Fact]
    public void OpenSelectsPackagedRoutineOrUsesOracleEditor()
    {
        Assert.Equal("Opened OraclePackage S.K \nSelected F at line 3, column 11\n", Run("open", "Procedure,Function", "S.K.F"));
        Assert.EndsWith("S.A " + Constants.DocumentFactoryIdOracle + "\n", Run("open", "Procedure", "S.A"));
        Assert.Equal("Object S.B does not exist.", Assert.Throws<MessageException>(() => Run("open", "Procedure", "S.B")).Message);
    }

    [Fact]
    public void CompileLogsOutputOnlyForDebugAndAsksForPackage()
    {
        Assert.EndsWith("S.A with ScriptValidationOff, QuoteIdentifersAlways, ShowResults\n", Run("compile", "Procedure", "S.A"));
        Assert.Contains("LogOutput", Run("compile", "Procedure", "S.A", "debug"));
        // The first compile reads y and compiles the whole package; the second reads n and is
        // expected to cancel.
        Console.SetIn(new StringReader("y\nn"));
        Assert.StartsWith(String.Format(OracleSR.CompilePackageQuestion, "K") + " (y/n)\nCompiled S.K with", Run("compile", "Procedure", "S.K.P"));
        Assert.Throws<OperationCanceledException>(() => Run("compile", "Procedure", "S.K.P"));
        Assert.Throws<MessageException>(() => Run("compile", "Package", "S.K"));
    }

    [Fact]
    public void DebugReturnsParametersWithOracleTypes()
    {
        Assert.EndsWith("LogOutput, ShowResults\nDebugger " + Constants.OracleDebugger + " runs S.A(P => 7)\nP Number 7\n", Run("debug", "Procedure", "S.A", "P:Number:7"));
    }

    [Fact]
    public void OpenBodySelectsOverload()
    {
        Assert.Equal("Opened OraclePackageBody S.K \nSelected P at line 4, column 12\n", Run("body", "S.K", "P", "2"));
    }

    [Fact]
    public void NavigationMatchesOracleNameOrFallsBackToKeyword()
    {
        Assert.EndsWith("P at line 2, column 12\n", Run("goto", "S.K", "Procedure", "p"));
        Assert.EndsWith("H at line 2, column 12\n", Run("goto", "S.K", "Procedure", "H", "body"));
        Assert.DoesNotContain("Selected", Run("goto", "S.K", "Function", "X"));
    }
}
