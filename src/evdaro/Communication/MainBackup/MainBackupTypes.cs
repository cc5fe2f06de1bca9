/*
 * Names the role a link plays: none, main or backup.
 */
namespace evdaro.Communication.MainBackup
{
    public enum MainBackupTypes { None, Main, Backup }
}
