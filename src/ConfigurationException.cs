/*
 * Wraps configuration failures. The Type overload creates the inner exception itself by calling
 * that type's constructor with the same message.
 */
using System;

namespace torneTec.Common.Configuration
{
    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message, Type exceptionType) : base(message, Activator.CreateInstance(exceptionType, message) as System.Exception)
        {

        }

        public ConfigurationException(string message, System.Exception innerException) : base(message, innerException)
        {

        }
    }
}
