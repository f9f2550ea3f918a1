using System;
using System.Data;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Devart.DbForge.Wcf
{
    /// <summary>
    /// What the running tool offers to outside callers.
    /// </summary>
    [ServiceContract]
    public interface IDbForgeWcfService
    {
        [OperationContract]
        void OpenObject(String connectionString, String[] objectTypes, String fullName);

        [OperationContract]
        void CompileObject(String connectionString, String[] objectTypes, String fullName, bool debug);

        [OperationContract]
        CommandParameter[] DebugObject(String connectionString, String[] objectTypes, String fullName, CommandParameter[] parameters);
    }

    /// <summary>
    /// A routine parameter; Type holds the provider's own type.
    /// </summary>
    [DataContract]
    public class CommandParameter
    {
        [DataMember]
        public String Name;

        [DataMember]
        public int Type;

        [DataMember]
        public ParameterDirection Direction;

        [DataMember]
        public Object Value;
    }
}
