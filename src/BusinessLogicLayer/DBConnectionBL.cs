/*
 * Keeps a single static connection string that any code can set or read.
 */
namespace BusinessLogicLayer
{
    public static class DBConnectionBL
    {
        public static string SetConnectionString { get; set; }
    }
}
