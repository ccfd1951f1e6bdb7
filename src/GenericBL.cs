/*
 * Boolean appSettings switches read once per application domain, and a success flag returned by
 * business calls.
 */
using System;
using System.Configuration;

namespace FT.GenericBL
{
    public class GenericResponse
    {
        public bool ResponseStatus { get; set; }
    }

    public static class GenericConfigManager
    {
        /// <summary>
        /// A missing key reads as false; text other than true or false throws.
        /// </summary>
        public static readonly bool EXCEPTION_STACKTRACE_STATUS = Convert.ToBoolean(ConfigurationManager.AppSettings["EXCEPTION_STACKTRACE_STATUS"]);
        public static readonly bool IsAdminUser = Convert.ToBoolean(ConfigurationManager.AppSettings["IsAdminUser"]);
    }
}
