// Stand-in for the host client's login object (U8Login), which the host creates, signs in and hands to GetResult.
namespace U8Login
{
    public interface _clsLogin
    {
        string dbServerName { get; }
        string SysPassword { get; }
        string cAcc_Id { get; }
        string cIYear { get; }
        string cServer { get; }
    }

    public class clsLogin : _clsLogin
    {
        public string dbServerName { get; set; }
        public string SysPassword { get; set; }
        public string cAcc_Id { get; set; }
        public string cIYear { get; set; }
        public string cServer { get; set; }
    }
}
