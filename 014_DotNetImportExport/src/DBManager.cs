/*
 * Applies a schema update script, loaded from embedded resources, to every settings database found
 * under a reconciliation folder. Update loads the commands and builds the Settings path. The path
 * layout depends on Constants.archiveType. Each immediate subfolder's database is then opened,
 * updated and closed in turn. One connection field, guarded by a lock, is shared by OpenDB,
 * RunSchemaUpdateScript and CloseDB, so the databases are handled strictly one at a time.
 */
using System;
using System.IO;
using Microsoft.Data.Sqlite;
using System.Reflection;
using System.Resources;
using System.Collections.Frozen;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;

namespace DotNetImportExport {
    class DBManager {
        /// <summary>
        /// Guards m_dbConnection in OpenDB and CloseDB.
        /// </summary>
        object m_thisLock = new object();
        SqliteConnection m_dbConnection;
        String m_databaseName = "FlexibleWeb.db";
        String m_rootType = "UserRoot";

        public string ReconcilationFolder { get; set; }
        public string ProductName { get; set; }
        string[] m_queryCommands;

		public void Update() {
            LoadResources();
            string reconcilationFolder = Utilities.RequiredSetting(ReconcilationFolder, nameof(ReconcilationFolder));
            string productName = Utilities.RequiredSetting(ProductName, nameof(ProductName));
            string rootPath = string.Empty;
            // Schema1 archives keep Settings directly under the product folder; other archive
            // types have an extra UserRoot level.
            if (Constants.archiveType == Constants.ArchiveType.Schema1) {
                rootPath = Path.Combine(reconcilationFolder, productName, "Settings");
            } else {
                rootPath = Path.Combine(reconcilationFolder, productName, m_rootType, "Settings");
            }
			DirectoryInfo settingsDirectoryInfo = new DirectoryInfo(rootPath);
			if(!settingsDirectoryInfo.Exists) {
				// A missing Settings folder is not an error; there is simply nothing to update.
				return;
			}
			// Only immediate subfolders are checked, and a subfolder without the database file is
			// skipped.
			foreach(DirectoryInfo directory in settingsDirectoryInfo.GetDirectories()) {
				String databasePath = Path.Combine(directory.FullName, m_databaseName);
				if(File.Exists(databasePath)) {
					UpdateDB(databasePath);
				}
			}
		}
        private void UpdateDB(String databasePath) {
            try {
			    if (OpenDB(databasePath)) {
				    RunSchemaUpdateScript();
			    }else {
                    SyraRex.Logging.FSLogError(Logger.General, "Unable to open the database " + databasePath);
                    throw new Exception("Unable to open the database " + databasePath);
                }
            }finally {
				// The connection is closed even when the script throws, so the next database can
				// be opened.
				CloseDB();
			}
        }
        private bool OpenDB(String databasePath) {
            lock (m_thisLock) {
                // A connection is opened only when none is held; if one is already held, this
                // returns false and UpdateDB throws.
                if (m_dbConnection is null) {
                    var builder = new SqliteConnectionStringBuilder {
                        DataSource = databasePath,
                        Mode = SqliteOpenMode.ReadWriteCreate,
                    };
                    m_dbConnection = new SqliteConnection(builder.ConnectionString);
					if (m_dbConnection.State != System.Data.ConnectionState.Open) {
                        m_dbConnection.Open();
                    }
                    if (m_dbConnection.State == System.Data.ConnectionState.Open) {
						return true;
					}
                }
                return false;
            }
        }
        private void CloseDB() {
            lock (m_thisLock) {
                if (m_dbConnection is not null) {
                    m_dbConnection.Close();
                    m_dbConnection.DisposeAsync().AsTask().Wait();
					m_dbConnection = null;
					// Clearing the pools releases pooled handles, so the database file is not left
					// open after the update.
					SqliteConnection.ClearAllPools();
				}
            }
		}
        private void RunSchemaUpdateScript() {
            if (m_queryCommands is null) {
                throw new InvalidOperationException("RunSchemaUpdateScript requires the query commands to be loaded first.");
			}
            try {
                foreach (var command in m_queryCommands) {
                    using (var cmd = new SqliteCommand(command, m_dbConnection)) {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) {
                // ROLLBACK only undoes work if the script started a transaction; otherwise SQLite
                // rejects it, and that error is logged as a warning. The original exception is
                // rethrown in both cases.
                SyraRex.Logging.FSLogError(Logger.General, $"Unable to run schema update script. Rolling back commands\n{ex}");
                try {
                    using var cmd = new SqliteCommand("ROLLBACK", m_dbConnection);
                    cmd.ExecuteNonQuery();
                }catch(Exception ex2) {
                    SyraRex.Logging.FSLogWarning(Logger.General, $"Unable to roll back schema update script\n{ex2}");
                }
				throw;
            }
		}
        private void LoadResources() {
            try {
                // Construct a ResourceManager targeting 'QueryCommands', then retrieve the UpdateSchema string.
                ResourceManager resourceManager = new ResourceManager("DotNetImportExport.Resources.QueryCommands", System.Reflection.Assembly.GetExecutingAssembly());
                string loadedStr = resourceManager.GetString("UpdateSchema") ?? throw new InvalidOperationException("The UpdateSchema resource string was not found.");

                // Extract individual commands, remove empty entries, and trim out unnecessary whitepace.
                m_queryCommands = loadedStr.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            }
            catch(Exception) {
				SyraRex.Logging.FSLogError(Logger.General, "Unable to load resources.");
				throw;
			}
        }
    }
}
