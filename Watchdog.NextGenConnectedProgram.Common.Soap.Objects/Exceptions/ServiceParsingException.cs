/*
 * Exception that holds an XML string and a second exception; the base constructor gets no
 * arguments, so the cause sits only in ServiceException.
 */
using System;

namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Exceptions
{
    public class ServiceParsingException : Exception
    {
        public string XmlData { get; set; }
        public Exception ServiceException { get; set; }
        
        public ServiceParsingException(string xmlData, Exception ex)
        {
            XmlData = xmlData;
            ServiceException = ex;
        }

    }
}
