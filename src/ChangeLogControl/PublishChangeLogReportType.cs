/*
 * Selects which change log report to publish: plain, detailed or rollback.
 */
namespace FTM.UI.Common.ChangeLogControl
{
    public enum PublishChangeLogReportType
    {
        ChangeLog = 0,
        DetailedChangeLog = 1,
        RollbackChangeLog = 2
    }
}
