using System;

namespace Devart.DbForge.Oracle
{
    /// <summary>
    /// Fixed identities of the Oracle provider and its parts.
    /// </summary>
    public static class Constants
    {
        public static readonly Guid OracleProviderId = new Guid("829C6EE0-9986-48F5-A89E-D1C11AE0D41F");

        public static readonly Guid OracleDebugger = new Guid("9E9A56E9-A9B8-49D6-845C-CF9AFC5D68E9");

        public static readonly Guid DocumentFactoryIdOracle = new Guid("828BFE8F-C2CA-4E75-B047-1C291F7DB460");
    }
}
