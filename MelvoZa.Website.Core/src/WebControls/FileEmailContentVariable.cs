/*
 * Exposes six brace-wrapped placeholder tokens through static read-only properties, each returning
 * one entry of a shared private array.
 */
namespace MelvoZa.Website.WebControls  
{  
    public class FileEmailContentVariable  
    {
        /// <summary>
        /// Each getter reads a fixed index here, so reordering entries changes which token a
        /// property returns.
        /// </summary>
        private static string[] variables = { 
            "{senderUserName}","{expiredTime}","{securityLevel}","{attachments}"
            ,"{link}","{senderEmail}"
        };

        public static string SenderUserName
        {
            get { return FileEmailContentVariable.variables[0]; }
        }
        public static string ExpiredTime
        {
            get { return FileEmailContentVariable.variables[1]; }
        }
        public static string SecurityLevel
        {
            get { return FileEmailContentVariable.variables[2]; }
        }
        public static string Attachments
        {
            get { return FileEmailContentVariable.variables[3]; }
        }
        public static string Link
        {
            get { return FileEmailContentVariable.variables[4]; }
        }
        public static string SenderEmail
        {
            // Index 5 is the last entry; with fewer than six entries this getter would throw
            // IndexOutOfRangeException.
            get { return FileEmailContentVariable.variables[5]; }
        }
    }
}  
