/*
 * Opens a session to the login's server and shows a wizard form modally, returning the form's
 * funcresult both in the ref argument and as the return value.
 */
using System;
using UFSoft.U8.Function.Facade;
using UFSoft.U8.BPM.Common;
using System.Windows.Forms;

namespace FunctionReference
{
    /// <summary>
    /// AutoDual lets COM clients call GetResult through both early- and late-bound calls.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("B6ADD1D8-2420-46cb-A286-664522181340")]
    public class FunctionRef 
    {
        public string GetResult(object objLogin, ref string result, string bizScenario, string fID, string fName)
        {
            string U8Server;
            string sysPassword;
            // objLogin must be a U8Login._clsLogin, or the cast throws InvalidCastException.
            U8Server = ((U8Login._clsLogin)objLogin).dbServerName;
            sysPassword = ((U8Login._clsLogin)objLogin).SysPassword;
            IU8DSSSession dssSession = LoginService.CreateSession(U8Server, "UFSystem", "sa", sysPassword, "zh-CN");

            FunctionWizard3 wizard = new FunctionWizard3(objLogin, dssSession, fID, fName, bizScenario);
            wizard.StartPosition = FormStartPosition.CenterScreen;
            // If the wizard sets isClose while it is being built, it is never shown, result is
            // left unchanged and an empty string is returned.
            if (wizard.isClose)
            {
                wizard.Close();
                return "";
            }
            else
            {
                wizard.ShowDialog();
                result = wizard.funcresult;
                wizard.Dispose();
                return result;
            }
        }
    }

}
