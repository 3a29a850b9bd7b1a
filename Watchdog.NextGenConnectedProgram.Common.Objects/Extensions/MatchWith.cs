/*
 * Declares a matching option enum whose only member is WholeWord.
 */
using Watchdog.NextGenConnectedProgram.Common.Objects.MonitorStates;
using SoftwareHouse.CrossFire.Common.Core;
using System.ComponentModel.DataAnnotations;

namespace Watchdog.NextGenConnectedProgram.Common.Objects.Extensions
{
    public enum MatchWith { WholeWord };
}
