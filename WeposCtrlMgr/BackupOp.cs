/*
 * Holds a table of properties and a list of logical names, and saves the whole object, both
 * collections included, to a backup.dat file using binary serialization.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WeposCtrlMgr
{
    [Serializable]
    public class BackupOp
    {
        private Hashtable BackupProperties = new Hashtable();
        private ArrayList BackupLogicalNames = new ArrayList();

        public BackupOp(Hashtable properties, ArrayList logicalNames)
        {
            BackupLogicalNames.Clear();
            BackupProperties.Clear();

            // Keeps the caller's collections by reference, so changes the caller makes to them
            // later show up in the next backup.
            BackupProperties = properties;
            BackupLogicalNames = logicalNames;
        }

        public void QueueForBackup(string Name, string Value)
        {
        }

        public void Backup(string BackupPath)
        {
            // FileMode.Create overwrites any existing backup.dat in the folder.
            using (FileStream backupFile = new FileStream(Path.Combine(BackupPath, "backup.dat"), FileMode.Create))
            {
                BinaryFormatter b = new BinaryFormatter();
                b.Serialize(backupFile, this);
            }
        }
    }
}
