// Stand-in for the host's sign-in service (UFSoft.U8.Function.Facade): it checks nothing and returns a session for the password it was given.
using UFSoft.U8.BPM.Common;

namespace UFSoft.U8.Function.Facade
{
    public class LoginService
    {
        public static IU8DSSSession CreateSession(string server, string database, string user, string password, string language)
        {
            return new Session(password);
        }
    }

    public class Session : IU8DSSSession
    {
        private DWInfo info = new DWInfo();

        public Session(string password)
        {
            info.DWPassword = password;
        }

        public DWInfo GetDWInfo()
        {
            return info;
        }
    }
}
