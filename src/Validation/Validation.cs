namespace CreateSource.Validation
{
    /// <summary>
    /// Validation file
    /// </summary>
    public class Validation
    {
        /// <summary>
        /// static Method that validates argument length
        /// </summary>
        public static bool ValidateArgsLength(string[] args)
        {
            // True only for one or two arguments.
            return (args.Length > 2 || args.Length == 0) == false;
        }
    }
}
