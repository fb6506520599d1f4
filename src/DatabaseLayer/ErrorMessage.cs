/*
 * Keeps one fixed English message text for a database connection that is found closed.
 */
namespace DatabaseLayer
{
    public static class ErrorMessage
    {
        public const string EN_CON_CLOSE_err = "Connection is closed, Please check your Network / Server Connection.";
    }
}
