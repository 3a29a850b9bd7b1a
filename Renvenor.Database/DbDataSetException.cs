using System;
using SoftwareHouse.CrossFire.Common.Core;

namespace Renvenor.Database
{
    /// <summary>
    /// Raised by DbDataSet for a failed server call or a lost connection.
    /// </summary>
    public class DbDataSetException : Exception
    {
        /// <summary>
        /// The message is taken from the result's Fault, else from its Exception.
        /// </summary>
        public DbDataSetException(ServerResult serverResult)
            : base(serverResult.Fault != null ? serverResult.Fault.Message : serverResult.Exception.Message)
        {
            this.ServerResult = serverResult;
        }

        public ServerResult ServerResult { get; private set; }
    }
}
