/*
 * Lists three notification severities in this order: error, warning and information.
 */
namespace ObleDex.Classes
{
    public enum NotificationTypeEnum
    {
        Error,
        Warning,
        Information
    }
}
