namespace EntityFrameworkCore.DbContextScope
{
    using System;

    /// <summary>
    /// <para>
    /// Represents a read-only scope for a unit of work with guaranteed scoped instances of <see cref="IDbContextCollection"/>
    /// and an understanding of concurrency; threads can create and dispose instances of this interface
    /// at the same, or different, times without knowledge of other instances and yet be said to share the
    /// same, one and only instance, of <see cref="IDbContextCollection"/>.
    /// </para> 
    /// <para>
    /// Instances of this interface are created using the <see cref="IDbContextScopeFactory.CreateReadOnly"/> method.
    /// </para>
    /// <para>
    /// A scoped read-only unit of work will link an unlimited amount of read-only or writable scopes in the
    /// system as part of the one ambient <see cref="IDbContextReadOnlyScope"/>, but the <see cref="IDbContextReadOnlyScope"/>
    /// will be used for each writable <see cref="IDbContextScope"/> that's linked. This could create inconsistent behavior
    /// and should be avoided.
    /// </para>
    /// </summary>
    public interface IDbContextReadOnlyScope : IDisposable
    {
        /// <summary>
        /// This interface has no SaveChanges, so edits made through these contexts are not saved by
        /// this scope. Per the summary above, writable scopes joined to it share this collection.
        /// </summary>
        IDbContextCollection DbContexts { get; }
    }
}
