/*
 * COM-visible Oracle subclass of DbForgeService that supplies the service URL and the application
 * executable name through two property overrides.
 */
using System;
using System.Runtime.InteropServices;
using Devart.DbForge.Wcf;

namespace Devart.DbForge.Oracle
{
    [Guid("6DD058F0-77F4-41F4-B32A-8C14E3E80EDA")]
    [ComVisible(true)]
    public class OracleDbForgeService : DbForgeService
    {
        public OracleDbForgeService()
        {
        }

        public const String Url = "net.pipe://localhost/DbForgeOracleService";

        protected override String ServiceUrl
        {
            get { return Url; }
        }

        protected override String ApplicationExeName
        {
            get { return "dbforgeoracle.exe"; }
        }
    }
}
