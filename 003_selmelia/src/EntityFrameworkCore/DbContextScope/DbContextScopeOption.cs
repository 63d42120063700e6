namespace EntityFrameworkCore.DbContextScope
{
    /// <summary>
    /// This option determines the behavior of the creation of new <see cref="IDbContextScope"/>
    /// instances.
    /// </summary>
    public enum DbContextScopeOption
    {
        /// <summary>
        /// <para>
        /// Join the ambient <see cref="IDbContextScope"/> if one already exists,
        /// otherwise create a new one.
        /// </para>
        /// <para>
        /// This is the recommended default option.
        /// </para>
        /// </summary>
        JoinExisting = 0,
        /// <summary>
        /// <para>
        /// Always create a new <see cref="IDbContextScope" /> that captures its own
        /// instances of DbContext even if another <see cref="IDbContextScope"/>
        /// already exists.
        /// </para>
        /// <para>
        /// This will contain all the changes made within this <see cref="IDbContextScope"/>'s scope to the database.
        /// </para>
        /// <para>
        /// Not recommended unless you know exactly what you're doing.
        /// </para>
        /// </summary>
        ForceCreateNew
    }
}
