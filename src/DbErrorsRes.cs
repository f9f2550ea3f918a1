using System;

namespace Devart.DbForge
{
    /// <summary>
    /// Error messages about database objects.
    /// </summary>
    public static class DbErrorsRes
    {
        public const String ObjectNotExists = "Object {0} does not exist.";
    }
}
