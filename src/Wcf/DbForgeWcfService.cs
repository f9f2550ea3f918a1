/*
 * Serves outside requests by describing a database object through the provider's connection and
 * then editing, compiling or debugging it. A single service instance handles every call.
 * Subclasses supply the provider, debugger and editor factory ids, the compile step and the way a
 * contract parameter becomes a provider parameter. A name that resolves to no object ends the
 * request with a MessageException.
 */
using System;
using System.Data;
using System.ServiceModel;
using Devart.Shell;

namespace Devart.DbForge.Wcf
{
    /// <summary>
    /// Base of the provider services that open, compile and debug objects for outside callers.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public abstract class DbForgeWcfService : IDbForgeWcfService
    {
        protected abstract Guid DebuggerId { get; }

        protected abstract Guid ProviderId { get; }

        protected abstract Guid EditorFactoryId { get; }

        /// <summary>
        /// Services are looked up by ProviderId, so the subclass's provider id decides which
        /// container supplies the debugger.
        /// </summary>
        protected ServiceContainer Container
        {
            get { return ServiceManager.GetContainer(ProviderId); }
        }

        public void OpenObject(String connectionString, String[] objectTypes, String fullName)
        {
            OpenDbObjectEditor(new DataConnectionSupport(ProviderId, connectionString), objectTypes, fullName);
        }

        public void CompileObject(String connectionString, String[] objectTypes, String fullName, bool debug)
        {
            Compile(DescribeObject(new DataConnectionSupport(ProviderId, connectionString), objectTypes, fullName), debug);
        }

        public CommandParameter[] DebugObject(String connectionString, String[] objectTypes, String fullName, CommandParameter[] parameters)
        {
            IDbObject dbObject = DescribeObject(new DataConnectionSupport(ProviderId, connectionString), objectTypes, fullName);
            // The object is always compiled with debug on before the debugger runs.
            Compile(dbObject, true);
            IDataParameter[] commandParameters = Array.ConvertAll(parameters, parameter => CreateCommandParameter(parameter.Name, parameter.Type, parameter.Direction, parameter.Value));
            Container.Resolve<IDbObjectDebugger>().Debug(DebuggerId, dbObject, commandParameters);
            // Parameters are read back only after the debugger returns, so any values it set reach
            // the caller; Type comes from GetParameterType.
            return Array.ConvertAll(commandParameters, parameter => new CommandParameter() { Name = parameter.ParameterName, Type = GetParameterType((IDbDataParameter)parameter), Direction = parameter.Direction, Value = parameter.Value });
        }

        protected abstract IDataParameter CreateCommandParameter(String name, int type, ParameterDirection dir, Object val);

        protected abstract void Compile(IDbObject dbObject, bool debug);

        /// <summary>
        /// The default gives the DbType code; an override can return the provider's own type code
        /// instead.
        /// </summary>
        protected virtual int GetParameterType(IDbDataParameter parameter)
        {
            return (int)parameter.DbType;
        }

        protected virtual void OpenDbObjectEditor(IDataConnectionSupport connection, String[] objectTypes, String fullName)
        {
            DocumentUtils.EditObject(EditorFactoryId, DescribeObject(connection, objectTypes, fullName), false);
        }

        private static IDbObject DescribeObject(IDataConnectionSupport connection, String[] objectTypes, String fullName)
        {
            // The cast requires the connection to be a DataConnectionSupport; a null result is
            // reported with the full name.
            IDbObject dbObject = ((DataConnectionSupport)connection).DescribeDatabaseObject(fullName, true, objectTypes);
            if (dbObject == null)
            {
                throw new MessageException(String.Format(DbErrorsRes.ObjectNotExists, fullName));
            }

            return dbObject;
        }
    }
}
