/*
 * Opens the code editor for an Oracle package spec or body and selects the declaration of a chosen
 * procedure or function in it. Both OpenPackageEditor overloads end in SelectRoutine, either
 * through SelectProcedure or directly. SelectProcedure turns the procedure's overload string into
 * a 1-based occurrence index. SelectRoutine lexes the editor text and counts places where the
 * routine keyword is followed by the name. It selects the name token of the requested occurrence.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Devart.DbForge;
using Devart.DbForge.DbObjects;
using Devart.DbForge.DbObjects.Oracle;
using Devart.DbForge.LanguageService.Lexer;
using Devart.DbForge.Oracle;
using Devart.Shell;

namespace Devart.DbForge.DbObjects.Oracle
{
    public static class PackageEditorUtils
    {
        /// <summary>
        /// Opens the editor corresponding to a procedure or function.
        /// </summary>
        /// <param name="procedure">procedure or function</param>
        /// <param name="body">True to open the body, false to open the package</param>
        public static bool OpenPackageEditor(OracleProcedure procedure, bool body)
        {
            IDbObject obj = procedure.Package;
            // A standalone routine has no package, so false is returned and the caller can open a
            // different editor, as OracleWcfService.OpenDbObjectEditor does.
            if (obj == null)
            {
                return false;
            }

            if (body)
            {
                // Describe(false, null) is called on the package before its Body is read; with
                // body false the spec itself is opened.
                procedure.Package.Describe(false, null);
                obj = procedure.Package.Body;
            }

            IDocument document = DocumentUtils.EditObject(null, obj, false);
            return SelectProcedure(document, procedure);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public static bool OpenPackageEditor(NavigationPath path, IDbObjectDocument document)
        {
            ISchemaObjectNameConverter converter = ServiceManager.GetContainer(document.DbObject.ConnectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();
            OraclePackageBody body = document.DbObject as OraclePackageBody;
            // The open document may hold the spec or the body, but routines are always listed on
            // the spec; any other object type makes this cast throw.
            OraclePackage package = body != null ? body.Package : (OraclePackage)document.DbObject;
            String objname = path.NextPath.PathValue.ToString();
            foreach (OracleProcedure routine in package.ProcAndFunc)
            {
                // A result of 0 means the routine name and the path segment are equal under the
                // provider's Limited comparison rules.
                if (converter.Compare(routine.Name, objname, ValidateOptions.Limited) == 0)
                {
                    return SelectProcedure(document, routine);
                }
            }

            // With no routine matched, the first occurrence is selected and the path's own value,
            // cast to String, serves as the keyword.
            return SelectRoutine(document, objname, 1, (String)path.PathValue);
        }

        private static bool SelectProcedure(IDocument document, OracleProcedure procedure)
        {
            int overload;
            // An overload that is not a number, such as null or empty, falls back to 1; "2"
            // selects the second declaration of that name.
            if (!Int32.TryParse(procedure.Overload, out overload))
            {
                overload = 1;
            }

            return SelectRoutine(document, procedure.Name, overload, procedure.TypeName);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private static bool SelectRoutine(IDocument document, String name, int overload, String typeName)
        {
            int indexOfOverload = 1;

            ICodeEditor editor = document.Views["Code"].Control as ICodeEditor;
            ILexer lexer = (ILexer)editor.Source.LanguageService.CreateLexer();
            lexer.Text = editor.Text;
            lexer.Reset();
            // The type name is lowercased and mapped to its keyword token number, so only tokens
            // of that keyword start a match.
            int tokenNumber = editor.Source.LanguageService.SyntaxSchema.GetTokenNumber(typeName.ToLowerInvariant(), SyntaxTokenGroup.Keyword);
            do
            {
                IToken token = lexer.GetNextToken(true);
                if (token.Type == tokenNumber)
                {
                    // Only the token right after the keyword is compared with the name, ignoring
                    // case.
                    IToken nameToken = lexer.GetNextToken(true);
                    if (String.Equals(nameToken.Text, name, StringComparison.OrdinalIgnoreCase))
                    {
                        // Post-increment compares first, then advances: for overload 2 the first
                        // match tests 2 == 1 and moves the counter to 2, and the second match
                        // tests 2 == 2 and is selected.
                        if (overload == indexOfOverload++)
                        {
                            editor.CaretPosition = nameToken.Start;
                            // The selection starts at the token start; its size is end minus start
                            // in X and Y, so a one-line token gets height 0 and width equal to its
                            // length.
                            editor.Selection = new Rectangle(nameToken.Start, new Size(nameToken.End.X - nameToken.Start.X, nameToken.End.Y - nameToken.Start.Y));
                            return true;
                        }
                    }
                }
            } while (!lexer.Eof);
            return true;
        }
    }
}
