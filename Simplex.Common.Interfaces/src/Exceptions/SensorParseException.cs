/*
 * Exception type for failed sensor parsing that carries no custom message or data.
 */
using System;

namespace Simplex.Common.Interfaces.Exceptions
{
    public  class SensorParseException : Exception
    {
        public SensorParseException()
        {

        }
    }
}
