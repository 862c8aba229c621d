using System;
using System.Linq.Expressions;

namespace SQLite
{
    public enum CreateTableResult
    {
        Created,
        Migrated,
    }

    public enum NotifyTableChangedAction
    {
        Insert,
        Update,
        Delete,
    }

    /// <summary>
    /// Values are bit flags meant to be OR-ed together, such as ReadWrite | Create; the protection
    /// values are not single bits and are combined as whole values.
    /// </summary>
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4,
        /// <summary>
        /// NoMutex and FullMutex set the SQLite threading mode for this connection, and only one of
        /// the two should be passed.
        /// </summary>
        NoMutex = 0x8000,
        FullMutex = 0x10000,
        SharedCache = 0x20000,
        PrivateCache = 0x40000,

        /// <summary>
        /// The protection values occupy the bits above 0x00100000, so they never overlap the mode
        /// and cache flags below them.
        /// </summary>
        ProtectionComplete = 0x00100000,
        ProtectionCompleteUnlessOpen = 0x00200000,
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        ProtectionNone = 0x00400000
    }

    /// <summary>
    /// Flags are combined with OR; AllImplicit equals ImplicitPK | ImplicitIndex (1 | 2 = 3).
    /// </summary>
    [Flags]
    public enum CreateFlags
    {
        /// <summary>
        /// Use the default creation options
        /// </summary>
        None = 0,
        /// <summary>
        /// Create a primary key index for a property called 'Id' (case-insensitive).
        /// This avoids the need for the [PrimaryKey] attribute.
        /// </summary>
        ImplicitPK = 1,
        /// <summary>
        /// Create indices for properties ending in 'Id' (case-insensitive).
        /// </summary>
        ImplicitIndex = 2,
        /// <summary>
        /// Create a primary key for a property called 'Id' and
        /// create an indices for properties ending in 'Id' (case-insensitive).
        /// </summary>
        AllImplicit = 3,
        /// <summary>
        /// Force the primary key property to be auto incrementing.
        /// This avoids the need for the [AutoIncrement] attribute.
        /// The primary key property on the class should have type int or long.
        /// </summary>
        AutoIncPK = 4,
        /// <summary>Create virtual table using FTS3</summary>
        FullTextSearch3 = 0x100,
        /// <summary>Create virtual table using FTS4</summary>
        FullTextSearch4 = 0x200
    }
}
