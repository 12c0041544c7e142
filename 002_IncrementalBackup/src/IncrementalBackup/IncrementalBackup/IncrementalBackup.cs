/*
 * Backup job that turns off copying of empty directories before a run. Before each file copy, if
 * the destination file already exists, it clears that file's read-only flag and calls DeleteEntry
 * on DataLog when one is set.
 */
using System.IO;
using GaldaVia.DalreNo.Backup;

namespace GaldaVia.IncrementalBackup {
    public class IncrementalBackup : BackupBase {
        protected IncrementalConfig Config {
            get { return (IncrementalConfig)ConfigBase; }
        }

        protected override void BeforeBackupHook() {
            CopyEmptyDirectories = false;
        }

        protected override void BeforeFileCopyHook(FileInfo source,
            string destFileName) {
            FileInfo fi = new FileInfo(destFileName);
            if (fi.Exists) {
                if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                    // Subtracting the flag is only correct because the check above guarantees the
                    // bit is set; otherwise it would alter other attribute bits.
                    fi.Attributes -= FileAttributes.ReadOnly;
                }
                if (DataLog != null) {
                    DataLog.DeleteEntry();
                }
            }
        }
    }
}
