namespace EntityFrameworkCore.DbContextScope
{
    using System;

    /// <summary>
    /// MarshalByRef object that provides a unique identifier for 
    /// a given DbContextScope instance. 
    /// This is used to make sure that a new DbContextScope doesn't 
    /// join an existing DbContextScope created by the parent DLL.
    /// </summary>
    internal class InstanceIdentifier : MarshalByRefObject
    {
    }
}
