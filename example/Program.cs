/*
 * Runs one command-line request against the Oracle service while that same singleton instance is
 * also hosted on a named pipe for outside callers. The first argument picks the request: open,
 * compile and debug hand a connection string, comma-separated object types and a full name to the
 * service, while body and goto describe a package and open its editor.
 */
using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using Devart.Data.Oracle;
using Devart.DbForge;
using Devart.DbForge.DbObjects;
using Devart.DbForge.DbObjects.Oracle;
using Devart.DbForge.Oracle;
using Devart.DbForge.Wcf;
using Devart.DbForge.Wcf.Oracle;
using Devart.Shell;

/// <summary>
/// The tool's part: hosts the Oracle service, then passes it, or the package editor, one request.
/// </summary>
public static class Program
{
    public static void Main(String[] args)
    {
        ServiceHost host = new ServiceHost(OracleWcfService.Instance, new Uri(OracleDbForgeService.Url));
        host.AddServiceEndpoint(typeof(IDbForgeWcfService), new NetNamedPipeBinding(), "");
        host.Open();
        try
        {
            Run(args);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            Environment.ExitCode = 1;
        }
        // Reached after a failure too, because the catch above swallows Run's exception after
        // printing it and setting exit code 1.
        host.Close();
    }

    public static void Run(String[] args)
    {
        IDbForgeWcfService service = OracleWcfService.Instance;
        String[] types = args[2].Split(',');
        if (args[0] == "open")
        {
            service.OpenObject(args[1], types, args[3]);
        }
        else if (args[0] == "compile")
        {
            service.CompileObject(args[1], types, args[3], args.Length > 4 && args[4] == "debug");
        }
        else if (args[0] == "debug")
        {
            // Each argument after the fourth is name:type:value, split into at most three parts so
            // the value may hold colons; "P:Number:7" gives input parameter P of type
            // OracleDbType.Number (parsed case-insensitively) with value "7".
            CommandParameter[] parameters = args.Skip(4).Select(arg => arg.Split(new char[] { ':' }, 3)).Select(part => new CommandParameter() { Name = part[0], Type = (int)Enum.Parse(typeof(OracleDbType), part[1], true), Direction = ParameterDirection.Input, Value = part[2] }).ToArray();
            foreach (CommandParameter parameter in service.DebugObject(args[1], types, args[3], parameters))
            {
                Console.WriteLine("{0} {1} {2}", parameter.Name, (OracleDbType)parameter.Type, parameter.Value);
            }
        }
        else if (args[0] == "body")
        {
            // Looks in package args[2] for the routine named args[3] upper-cased whose overload
            // number is args[4], or null when args[4] is absent.
            PackageEditorUtils.OpenPackageEditor(DescribePackage(args).ProcAndFunc.Find(routine => routine.Name == args[3].ToUpperInvariant() && routine.Overload == args.ElementAtOrDefault(4)), true);
        }
        else if (args[0] == "goto")
        {
            OraclePackage package = DescribePackage(args);
            // Body stays unset unless the sixth argument is body, so the specification is searched
            // by default; args[3] and args[4] form a two-step path such as Procedure, then p.
            if (args.ElementAtOrDefault(5) == "body")
            {
                package.Describe(false, null);
            }
            PackageEditorUtils.OpenPackageEditor(new NavigationPath(args[3], new NavigationPath(args[4], null)), (IDbObjectDocument)DocumentUtils.EditObject(null, package.Body ?? (IDbObject)package, false));
        }
    }

    private static OraclePackage DescribePackage(String[] args)
    {
        return (OraclePackage)new DataConnectionSupport(Constants.OracleProviderId, args[1]).DescribeDatabaseObject(args[2], true, new String[] { "Package" });
    }
}
