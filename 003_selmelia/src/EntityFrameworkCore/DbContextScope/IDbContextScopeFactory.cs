namespace EntityFrameworkCore.DbContextScope
{
    using System;
    using System.Data;

    public interface IDbContextScopeFactory
    {
        /// <summary>
        /// JoinExisting is the default, so omitting the argument joins an ambient scope when one
        /// exists.
        /// </summary>
        IDbContextScope Create(DbContextScopeOption joiningOption = DbContextScopeOption.JoinExisting);
        /// <summary>
        /// The JoinExisting default applies here too.
        /// </summary>
        IDbContextReadOnlyScope CreateReadOnly(DbContextScopeOption joiningOption = DbContextScopeOption.JoinExisting);

        /// <summary>
        /// Creates a <see cref="IDbContextScope"/> with a transaction applied to it. This will ignore the 
        /// <see cref="DbContextScopeOption"/> value and create a new <see cref="IDbContextScope"/>
        /// </summary>
        /// <param name="isolationLevel">The option value used when saving the transaction</param>
        /// <returns>a <see cref="IDbContextScope"/> with the transaction applied</returns>
        IDbContextScope CreateWithTransaction(IsolationLevel isolationLevel);

        /// <summary>
        /// Creates a <see cref="IDbContextReadOnlyScope"/> with a transaction applied to it. This will ignore the 
        /// <see cref="DbContextScopeOption"/> value and create a new <see cref="IDbContextReadOnlyScope"/>
        /// </summary>
        /// <param name="isolationLevel">The option value used when saving the transaction</param>
        /// <returns>a <see cref="IDbContextReadOnlyScope"/> with the transaction applied</returns>
        IDbContextReadOnlyScope CreateReadOnlyWithTransaction(IsolationLevel isolationLevel);

        /// <summary>
        /// Returns IDisposable so the suppression can be bounded with a using block.
        /// </summary>
        IDisposable SuppressAmbientContext();
    }
}
