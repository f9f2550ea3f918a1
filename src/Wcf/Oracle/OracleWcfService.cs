/*
 * Oracle specialisation of the shared WCF service. It supplies the Oracle debugger, provider and
 * editor-factory ids, and converts parameters to and from OracleParameter through integer type
 * codes. Compile passes a procedure, or its whole package after user confirmation, to DoCompile.
 * DoCompile builds CompilerSettings flags and hands them to a compiler resolved from the
 * container. OpenDbObjectEditor tries the package editor for procedures and functions before
 * deferring to the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.Oracle;
using Devart.DbForge.DbObjects.Oracle;
using Devart.DbForge.Oracle;
using Devart.Shell;

namespace Devart.DbForge.Wcf.Oracle
{
    public class OracleWcfService : DbForgeWcfService
    {
        public OracleWcfService()
        {
        }

        /// <summary>
        /// Created lazily on the first Instance access and reused afterwards.
        /// </summary>
        private static OracleWcfService instance;

        public static OracleWcfService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OracleWcfService();
                }
                return instance;
            }
        }

        protected override Guid DebuggerId
        {
            get { return Constants.OracleDebugger; }
        }

        protected override Guid ProviderId
        {
            get { return Constants.OracleProviderId; }
        }

        protected override Guid EditorFactoryId
        {
            get {
                return Constants.DocumentFactoryIdOracle;
            }
        }

        /// <summary>
        /// The integer type is an OracleDbType value cast to int, which GetParameterType turns back
        /// into an int for OracleParameter instances.
        /// </summary>
        protected override IDataParameter CreateCommandParameter(string name, int type, ParameterDirection dir, object val)
        {
            var parameter = new OracleParameter();
            parameter.ParameterName = name;
            parameter.OracleDbType = (OracleDbType)type;
            parameter.Direction = dir;
            parameter.Value = val;
            return parameter;
        }

        protected override int GetParameterType(IDbDataParameter parameter)
        {
            // Parameters from other providers keep the base class's type mapping.
            if (parameter is OracleParameter)
            {
                return (int)((OracleParameter)parameter).OracleDbType;
            }
            else
            {
                return base.GetParameterType(parameter);
            }
        }

        protected override void Compile(IDbObject dbObject, bool debug)
        {
            OracleProcedure procedure = dbObject as OracleProcedure;
            // Any object that is not an OracleProcedure is reported as missing, with its full name
            // in the message.
            if (procedure == null)
            {
                throw new MessageException(String.Format(DbErrorsRes.ObjectNotExists, dbObject.FullName));
            }

            IOracleObject compiledDbObject = procedure;
            // For a packaged routine the whole package is compiled instead, after the user
            // confirms; declining throws OperationCanceledException so nothing is compiled.
            if (procedure.Package != null)
            {
                if (!ServiceManager.Messages.AskQuestion(ServiceManager.MainWindow, String.Format(OracleSR.CompilePackageQuestion, procedure.Package.Name)))
                {
                    throw new OperationCanceledException();
                }

                compiledDbObject = procedure.Package;
            }

            // Calls from here always request shown results.
            DoCompile(compiledDbObject, debug, true);
        }

        protected override void OpenDbObjectEditor(IDataConnectionSupport connection, string[] objectTypes, string fullName)
        {
            // Object types are matched ignoring case, so "procedure" and "FUNCTION" also qualify.
            if (FindString(objectTypes, "Procedure") || FindString(objectTypes, "Function"))
            {
                // The connection must be the concrete DataConnectionSupport; the cast throws for
                // any other implementation.
                IDbObject dbObject = ((DataConnectionSupport)connection).DescribeDatabaseObject(fullName, true, objectTypes);
                OracleProcedure proc = dbObject as OracleProcedure;
                if (proc != null)
                {
                    // A false result, as for a routine without a package, falls through to the
                    // base editor.
                    if (PackageEditorUtils.OpenPackageEditor(proc, false))
                    {
                        return;
                    }
                }
            }

            base.OpenDbObjectEditor(connection, objectTypes, fullName);
        }

        private static CompilerSettings CreateCompilerSettings(bool debug, bool showResult)
        {
            // Every compile turns off script validation and always quotes identifiers; for
            // example, debug and showResult both true give four flags.
            CompilerSettings settings = CompilerSettings.ScriptValidationOff | CompilerSettings.QuoteIdentifersAlways;
            if (debug)
            {
                settings |= CompilerSettings.LogOutput;
            }

            if (showResult)
            {
                settings |= CompilerSettings.ShowResults;
            }

            return settings;
        }

        private void DoCompile(IDbObject obj, bool debug, bool showResult)
        {
            List<IDbObject> objects = new List<IDbObject>() { obj };
            CompilerSettings settings = CreateCompilerSettings(debug, showResult);
            // The compiler is resolved from the container on each call.
            IDbObjectCompiler compiler = Container.Resolve<IDbObjectCompiler>();
            compiler.Compile(objects, settings);
        }

        private static bool FindString(string[] strs, string str)
        {
            // Linear scan with ignoreCase true; an empty array returns false.
            for (int i = 0; i < strs.Length; ++i)
			{
			    if (String.Compare(strs[i], str, true) == 0)
                {
                    return true;
                }
			}
            return false;
        }
    }
}
