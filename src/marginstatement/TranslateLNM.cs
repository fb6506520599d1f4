/*
 * Fixed English message texts named by code. Some begin or end with a space, so they read as
 * fragments joined to other text such as a line number or a date.
 */
namespace marginstatement
{
    public static class TranslateLNM
    {
        public const string COMM0017 = "You need to enable x64 on IIS Application Pool";
        public const string COMM0095 = "Connectivity Failed, Please check your Network / Server Connection.";
        /// <summary>
        /// Same text as the success value the settlement reader stores in gcErrormessage.
        /// </summary>
        public const string COMM0163 = "OK";
        public const string COMM0342 = " Has some Error at line ";
        public const string COMM0344 = "LocTypeInf : ";
        public const string COMM0753 = "Error in Margin Client List -- Function Call. Inner Exception Has : ";
        public const string CRMMGN0005 = "No Settlement Master rows for the date ";
        public const string CRMMGN0245 = "No Settlement codes to be used for the date ";
        public const string CRMMGN0461 = "No Clients to Print!!";
    }
}
