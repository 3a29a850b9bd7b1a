/*
 * Declares small enums for alert, connection, fault and yes/no values. SystemFaultStatusType
 * numbers Yes as 0 and No as 1, while YesNoType numbers them the other way round, so their integer
 * values do not line up.
 */
namespace Watchdog.NextGenConnectedProgram.Common.Objects
{
    using System.CodeDom.Compiler;
    
    
    public enum AlertState
    {
        
        Inactive = 0,
        
        Active = 1,
    }
    
    public enum ConnectionStatusType
    {
        
        Offline = 0,
        
        Online = 1,
        
        Unknown = 2,
    }
    
    public enum SystemFaultStatusType
    {
        
        Yes = 0,
        
        No = 1,
        
        NULL = 2,
    }
    
    public enum YesNoType
    {
        
        No = 0,
        
        Yes = 1,
    }

    public enum AlertType
    {
        [System.ComponentModel.Description("SampleAlert")]
        SampleAlert = 0
    }
}
