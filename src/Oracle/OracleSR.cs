using System;

namespace Devart.DbForge.Oracle
{
    /// <summary>
    /// Oracle specific messages shown to the user.
    /// </summary>
    public static class OracleSR
    {
        public const String CompilePackageQuestion = "Only the whole package {0} can be compiled. Compile it?";
    }
}
