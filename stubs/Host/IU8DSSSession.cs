// Stand-in for the host's session interface (UFSoft.U8.BPM.Common): the session that the sign-in service hands out.
namespace UFSoft.U8.BPM.Common
{
    public interface IU8DSSSession
    {
        DWInfo GetDWInfo();
    }

    public class DWInfo
    {
        public string DWPassword { get; set; }
    }
}
