using System;
using Talbevia.Interop;

namespace Talbevia.Common
{
    public class ExecutionChecker
    {
        private static readonly DateTime ExpireDate;

        public static void Check()
        {
            if (Interop.Core.CheckLicense() < 0)
                throw new Exception("License is invalid!");


#if !DEBUG
            if (DateTime.Now > ExpireDate)
            {
                throw new Exception("This pre-release expired");
            }
#endif
        }


        static ExecutionChecker()
        {
            ExpireDate = new DateTime(2019, 8, 31);
    }
    }
}
