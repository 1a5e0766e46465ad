/*
 * Processing status values, including duplicate checks and warning or error outcomes.
 */
namespace M3U_Copy.Domain
{
    public enum States
    {
        Unprocessed,
        Copied,
        Errors,
        Processing,
        Warnings,
        Duplicate,
        CheckingForDuplicate
    }
}
