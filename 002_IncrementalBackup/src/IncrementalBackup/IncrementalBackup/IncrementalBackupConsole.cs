/*
 * Entry point that passes a new IncrementalConfig and IncrementalBackup to BackupConsole.StartApp
 * and returns its result as the exit code.
 */
using GaldaVia.DalreNo.Backup;

namespace GaldaVia.IncrementalBackup {
    public class IncrementalBackupConsole {
        [System.STAThread]
        private static int Main(string[] args) {
            return BackupConsole.StartApp(new IncrementalConfig(),
                new IncrementalBackup());
        }
    }
}
