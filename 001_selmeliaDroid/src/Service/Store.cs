/*
 * Builds the database file path from the Personal special folder and the configured database file
 * name, recomputing it on every read.
 */
using selmelia.Core.Model.Config;
using selmelia.Data.Contracts;
using System;

namespace selmelia.Droid.Service
{
    public class Store : IStore
    {
        public string DatabasePath
        {
            get
            {
                var libPath = global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.Personal);
                var path = Config.Static.DatabaseFileName;
                return global::System.IO.Path.Combine(libPath, path);
            }
        }
    }
}
