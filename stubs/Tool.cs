// Stand-in for the host tool (Oracle services only) and the Oracle client library: documents,
// compiler and debugger print what they get; object SCHEMA.NAME of type T is the file
// SCHEMA.NAME.T.sql; a package's routines follow "procedure" and "function" in its specification.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Devart.DbForge;
using Devart.DbForge.DbObjects;
using Devart.DbForge.DbObjects.Oracle;
using Devart.DbForge.LanguageService.Lexer;
using Devart.Shell;

namespace Devart.Shell
{
    public static class ServiceManager
    {
        private static readonly ServiceContainer container = new ServiceContainer() { { typeof(IDbObjectCompiler), new ConsoleRunner() }, { typeof(IDbObjectDebugger), new ConsoleRunner() }, { typeof(ISchemaObjectNameConverter), new OracleNameConverter() } };
        public static readonly Messages Messages = new Messages();
        public static readonly Object MainWindow;

        public static ServiceContainer GetContainer(Guid provider) => container;
    }

    public class ServiceContainer : Dictionary<Type, Object> { public T Resolve<T>() => (T)this[typeof(T)]; }

    public class Messages
    {
        public bool AskQuestion(Object owner, String text)
        {
            Console.WriteLine(text + " (y/n)");
            return Console.ReadLine() == "y";
        }
    }

    public class MessageException : Exception { public MessageException(String message) : base(message) { } }

    public interface IDocument { Dictionary<String, DocumentView> Views { get; } }
    public class DocumentView { public Object Control; }
    public class CodeSource { public readonly WordLanguageService LanguageService = new WordLanguageService(); }

    public interface ICodeEditor { String Text { get; } Point CaretPosition { get; set; } Rectangle Selection { get; set; } CodeSource Source { get; } }

    public class CodeDocument : IDbObjectDocument, ICodeEditor
    {
        private Rectangle selection;
        public IDbObject DbObject { get; set; }
        public Dictionary<String, DocumentView> Views => new Dictionary<String, DocumentView>() { { "Code", new DocumentView() { Control = this } } };
        public String Text => ((OracleObject)DbObject).Source;
        public Point CaretPosition { get; set; }
        public CodeSource Source { get; } = new CodeSource();

        public Rectangle Selection
        {
            get => selection;
            set
            {
                selection = value;
                Console.WriteLine("Selected {0} at line {1}, column {2}", Text.Split('\n')[value.Y].Substring(value.X, value.Width), value.Y + 1, value.X + 1);
            }
        }
    }

    public static class DocumentUtils
    {
        public static IDocument EditObject(Guid? editorFactoryId, IDbObject dbObject, bool readOnly)
        {
            Console.WriteLine("Opened {0} {1} {2}", dbObject.GetType().Name, dbObject.FullName, editorFactoryId);
            return new CodeDocument() { DbObject = dbObject };
        }
    }
}

namespace Devart.DbForge.LanguageService.Lexer
{
    public enum SyntaxTokenGroup { Keyword }
    public interface IToken { int Type { get; } String Text { get; } Point Start { get; } Point End { get; } }
    public interface ILexer { String Text { get; set; } bool Eof { get; } void Reset(); IToken GetNextToken(bool skipWhitespace); }

    public class Token : IToken { public int Type { get; set; } public String Text { get; set; } public Point Start { get; set; } public Point End { get; set; } }

    public class SyntaxSchema { public int GetTokenNumber(String text, SyntaxTokenGroup group) => text == "procedure" ? 1 : text == "function" ? 2 : -1; }

    public class WordLanguageService { public readonly SyntaxSchema SyntaxSchema = new SyntaxSchema(); public Object CreateLexer() => new WordLexer(); }

    public class WordLexer : ILexer
    {
        private int position;
        public String Text { get; set; }
        public bool Eof => position >= Text.Length;
        public void Reset() => position = 0;

        public IToken GetNextToken(bool skipWhitespace)
        {
            Group word = new Regex(@"\G(?:\s|--.*)*([\w$#]+|.?)").Match(Text, position).Groups[1];
            position = word.Index + word.Length;
            return new Token() { Type = Math.Max(0, new SyntaxSchema().GetTokenNumber(word.Value.ToLowerInvariant(), SyntaxTokenGroup.Keyword)), Text = word.Value, Start = PointAt(word.Index), End = PointAt(position) };
        }

        private Point PointAt(int index)
        {
            String before = Text.Substring(0, index);
            return new Point(index - before.LastIndexOf('\n') - 1, before.Split('\n').Length - 1);
        }
    }
}

namespace Devart.DbForge
{
    public interface IDataConnectionSupport { Guid Provider { get; } }
    public interface IDbObject { String FullName { get; } IDataConnectionSupport ConnectionSupport { get; } }
    public interface IDbObjectCompiler { void Compile(IList<IDbObject> objects, CompilerSettings settings); }
    public interface IDbObjectDebugger { void Debug(Guid debuggerId, IDbObject dbObject, IDataParameter[] parameters); }

    [Flags]
    public enum CompilerSettings { ScriptValidationOff = 1, QuoteIdentifersAlways = 2, LogOutput = 4, ShowResults = 8 }

    public class ConsoleRunner : IDbObjectCompiler, IDbObjectDebugger
    {
        public void Compile(IList<IDbObject> objects, CompilerSettings settings) => Console.WriteLine("Compiled {0} with {1}", String.Join(", ", objects.Select(dbObject => dbObject.FullName)), settings);

        public void Debug(Guid debuggerId, IDbObject dbObject, IDataParameter[] parameters) => Console.WriteLine("Debugger {0} runs {1}({2})", debuggerId, dbObject.FullName, String.Join(", ", parameters.Select(parameter => parameter.ParameterName + " => " + parameter.Value)));
    }

    public class DataConnectionSupport : IDataConnectionSupport
    {
        private readonly String folder;
        public Guid Provider { get; }

        public DataConnectionSupport(Guid provider, String connectionString)
        {
            Provider = provider;
            folder = (String)new DbConnectionStringBuilder() { ConnectionString = connectionString }["Data Source"];
        }

        public IDbObject DescribeDatabaseObject(String fullName, bool describe, String[] objectTypes)
        {
            int dot = fullName.LastIndexOf('.');
            foreach (String type in objectTypes)
            {
                String path = folder + "/" + fullName + "." + type + ".sql";
                String kind = type.ToUpperInvariant();
                if (File.Exists(path))
                {
                    OracleObject dbObject = kind == "PACKAGE" ? new OraclePackage() : kind == "PACKAGEBODY" ? new OraclePackageBody()
                        : kind == "PROCEDURE" || kind == "FUNCTION" ? new OracleProcedure() { TypeName = kind } : new OracleObject();
                    dbObject.Name = fullName.Substring(dot + 1);
                    dbObject.FullName = fullName;
                    dbObject.ConnectionSupport = this;
                    dbObject.Source = File.ReadAllText(path);
                    return dbObject;
                }
            }

            OraclePackage package = dot < 0 ? null : DescribeDatabaseObject(fullName.Remove(dot), describe, new String[] { "Package" }) as OraclePackage;
            return package?.ProcAndFunc.Find(routine => routine.Name == fullName.Substring(dot + 1).ToUpperInvariant());
        }
    }
}

namespace Devart.DbForge.DbObjects
{
    public enum ValidateOptions { Limited }
    public interface IDbObjectDocument : IDocument { IDbObject DbObject { get; } }
    public interface ISchemaObjectNameConverter { int Compare(String name1, String name2, ValidateOptions options); }

    public class NavigationPath
    {
        public readonly Object PathValue;
        public readonly NavigationPath NextPath;
        public NavigationPath(Object pathValue, NavigationPath nextPath) => (PathValue, NextPath) = (pathValue, nextPath);
    }

    public class OracleNameConverter : ISchemaObjectNameConverter
    {
        public int Compare(String name1, String name2, ValidateOptions options) => String.CompareOrdinal(Normalize(name1), Normalize(name2));

        private static String Normalize(String name) => name.StartsWith("\"") ? name.Trim('"') : name.ToUpperInvariant();
    }
}

namespace Devart.DbForge.DbObjects.Oracle
{
    public interface IOracleObject : IDbObject { }

    public class OracleObject : IOracleObject { public String Name; public String Source; public String FullName { get; set; } public IDataConnectionSupport ConnectionSupport { get; set; } }

    public class OracleProcedure : OracleObject { public OraclePackage Package; public String Overload; public String TypeName; }

    public class OraclePackageBody : OracleObject { public OraclePackage Package; }

    public class OraclePackage : OracleObject
    {
        public OraclePackageBody Body;

        public List<OracleProcedure> ProcAndFunc
        {
            get
            {
                List<OracleProcedure> routines = new List<OracleProcedure>();
                ILexer lexer = new WordLexer() { Text = Source };
                while (!lexer.Eof)
                {
                    IToken token = lexer.GetNextToken(true);
                    if (token.Type > 0)
                    {
                        String name = lexer.GetNextToken(true).Text.ToUpperInvariant();
                        routines.Add(new OracleProcedure() { Name = name, FullName = FullName + "." + name, ConnectionSupport = ConnectionSupport, Package = this, TypeName = token.Text.ToUpperInvariant() });
                    }
                }

                foreach (OracleProcedure routine in routines)
                {
                    List<OracleProcedure> overloads = routines.FindAll(other => other.Name == routine.Name);
                    routine.Overload = overloads.Count > 1 ? (overloads.IndexOf(routine) + 1).ToString() : null;
                }
                return routines;
            }
        }

        public void Describe(bool refresh, Object options)
        {
            Body = (OraclePackageBody)((DataConnectionSupport)ConnectionSupport).DescribeDatabaseObject(FullName, true, new String[] { "PackageBody" });
            Body.Package = this;
        }
    }
}

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Only four type names exist here, whereas the library's OracleDbType has many more, such as
    /// Blob and Clob, so parsing those names fails in this stub.
    /// </summary>
    public enum OracleDbType { Char, Date, Number, VarChar }

    public class OracleParameter : IDbDataParameter
    {
        /// <summary>
        /// These are plain auto-properties: setting OracleDbType leaves DbType untouched here,
        /// whereas the library's OracleParameter sets the matching DbType.
        /// </summary>
        public OracleDbType OracleDbType { get; set; }
        public DbType DbType { get; set; }
        public ParameterDirection Direction { get; set; }
        public bool IsNullable { get; set; }
        public String ParameterName { get; set; }
        public String SourceColumn { get; set; }
        public DataRowVersion SourceVersion { get; set; }
        public Object Value { get; set; }
        public byte Precision { get; set; }
        public byte Scale { get; set; }
        public int Size { get; set; }
    }
}
