/*
 * Runs FunctionRef and FunctionWizard3 through the Wizard helpers and checks what they show,
 * return and leave behind. The tests cover GetResult for a function without parameters, the pages
 * built for the QM and FS sets, confirm and cancel, the two XML service bridges and the help
 * button. The GetResult, parameter-service and help tests write registry keys and remove them in
 * finally blocks. The help test also needs /bin/sh and chmod.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace FunctionReference.Tests
{
    public class JobTests
    {
        private const string Zones = "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\";

        [Fact]
        public void GetResultForAFunctionWithoutParametersSaysSoAndReturnsNothing()
        {
            // Starts with no blank-domain key and with the zone 2 value 1201 set to 1, so the
            // asserts can tell what GetResult wrote.
            Registry.CurrentUser.DeleteSubKeyTree(Zones + "ZoneMap\\Domains\\blank", false);
            Registry.CurrentUser.CreateSubKey(Zones + "Zones\\2").SetValue("1201", 1, RegistryValueKind.DWord);
            ArrayList messages = new ArrayList();
            ArrayList forms = new ArrayList();
            string result = "before";
            string returned;
            ArrayList whileOpen = new ArrayList();
            // The helper's result lives until the end of the block; the asserts read the message
            // texts and the wizard from the two lists handed to it.
            using (Wizard.CloseMessageBoxes(messages, forms))
            using (System.Windows.Forms.Timer watch = new System.Windows.Forms.Timer())
            {
                // A WinForms timer ticks only while this thread pumps messages, which happens
                // inside GetResult while its windows are up. Each recorded value was therefore
                // read while the wizard was open.
                watch.Interval = 50;
                watch.Tick += delegate { whileOpen.Add(Registry.GetValue("HKEY_CURRENT_USER\\" + Zones + "Zones\\2", "1201", null)); };
                watch.Start();
                // result starts as "before", so the null assert below proves that GetResult
                // cleared it.
                returned = new FunctionRef().GetResult(Wizard.Login(), ref result, "GL", "TODAY", "今天");
            }
            try
            {
                // The single message is the notice that the function has no reference, and both
                // the return value and the ref result are null.
                Assert.Equal(new object[] { "函数参照: 目前函数没有参照！" }, messages.ToArray());
                Assert.Null(returned);
                Assert.Null(result);
                FunctionWizard3 wizard = (FunctionWizard3)forms[0];
                Assert.Equal(System.Windows.Forms.FormStartPosition.CenterScreen, wizard.StartPosition);
                Assert.True(wizard.isClose);
                // The wizard's private aSession holds a session made with the password "secret".
                Assert.Equal("secret", ((UFSoft.U8.BPM.Common.IU8DSSSession)Wizard.Field(wizard, "aSession")).GetDWInfo().DWPassword);
                // GetResult leaves the blank domain mapped with about set to 2. It switches 1201
                // to 0 at some point while the form is open and sets it back to 1 afterwards.
                Assert.Equal(2, Registry.GetValue("HKEY_CURRENT_USER\\" + Zones + "ZoneMap\\Domains\\blank", "about", null));
                Assert.Contains(0, whileOpen.ToArray());
                Assert.Equal(1, Registry.GetValue("HKEY_CURRENT_USER\\" + Zones + "Zones\\2", "1201", null));
            }
            finally
            {
                // Removes both keys even when an assert fails, whatever they held before the test.
                Registry.CurrentUser.DeleteSubKeyTree(Zones + "ZoneMap\\Domains\\blank", false);
                Registry.CurrentUser.DeleteSubKeyTree(Zones + "Zones\\2", false);
            }
        }

        [Fact]
        public void ThePageListsTheParametersAsTheirDefinitionsSay()
        {
            string page = Wizard.Page("QM");
            Assert.True(page.IndexOf("<tr id=\"accid_id\">") < page.IndexOf("<tr id=\"accyear_id\">"));
            Assert.Contains("pArray.push(\"accid_RefEdit\");pArray.push(\"accyear_RefEdit\");pArray.push(\"kmcode_RefEdit\");", page);
            // accid's label is blue and fx's is black; kmcode goes into mustNotNull with a ? after
            // it, and fx does not.
            Assert.Contains("document.getElementById(\"accid_id1\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>账套号</font>\";", page);
            Assert.Contains("document.getElementById(\"fx_id1\").innerHTML = \"<font color='#000000' font-size:9pt font-family:宋体>方向</font>\";", page);
            Assert.Contains("document.getElementById(\"mustNotNull\").value += \"kmcode_RefEdit?\";", page);
            Assert.DoesNotContain("mustNotNull\").value += \"fx_RefEdit?", page);
            Assert.Contains("document.getElementById(\"accid_RefEdit\").Text = \"001\";", page);
            Assert.Contains("document.getElementById(\"accyear_RefEdit\").Text = \"2026\";", page);
            Assert.Contains("InitRefEdit(\"kmcode_RefEdit\",\"Code_AA\",\"\");", page);
            Assert.Contains("id='qj_RefEdit' readOnly  value='周期'", page);
            Assert.Contains("id='dw_RefEdit' readOnly  value='本币'", page);
            Assert.Contains("id=\"sl_RefEdit\" width=\"200\" height=\"20\" style=\"FONT-SIZE: 9pt; COLOR: #000000; FONT-FAMILY: 宋体\"><param name=\"_ExtentX\" value=\"7408\">", page);
            // Option text and value can differ: 是 goes with shi, 否 with n, 金额 with 14 and 外币金额
            // with 外币.
            Assert.Contains("options.add(new Option(\"是\",\"shi\"));\tdocument.getElementById(\"wjz_RefEdit\").options.add(new Option(\"否\",\"n\"));", page);
            Assert.Contains("options.add(new Option(\"金额\",\"14\"));\tdocument.getElementById(\"jetype_RefEdit\").options.add(new Option(\"外币金额\",\"外币\"));", page);
            Assert.DoesNotContain("使用关键字", page);
            // Unlike QM, the FS page has the 使用关键字 text and a keyword checkbox deptk1b_c whose
            // click runs deptk1b_c_click.
            string keywordPage = Wizard.Page("FS");
            Assert.Contains("使用关键字", keywordPage);
            Assert.Contains("<INPUT id=\"deptk1b_c\" style=\"WIDTH: 100px; HEIGHT: 20px\" type=\"checkbox\" onclick=\"deptk1b_c_click()\">", keywordPage);
            foreach (string built in new string[] { page, keywordPage })
            {
                Assert.Matches("<input id=\"menu2\" type=\"button\" [^>]*onclick=\"gengxin\\(\\)\" value=\"刷新\" >", built);
                Assert.Matches("<input id=\"menu4\" type=\"button\" [^>]*onclick=\"help\\(\\)\" value=\"帮助\">", built);
            }
            // Expects exactly ten pArray pushes. The init loop hides the row of each entry from
            // index 8 below pcount, cutting the id at the first underscore, so an entry
            // accid_RefEdit maps to row accid_id.
            Assert.Equal(10, page.Split(new string[] { "pArray.push(" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("for(var i=8;i<pcount;i++){var pcode =pArray[i].substring(0,pArray[i].indexOf(\"_\"));document.getElementById(pcode+\"_id\").style.display =\"none\";}", page);
        }

        [Fact]
        public void ConfirmKeepsTheResultAndCancelKeepsNone()
        {
            FunctionWizard3 confirmed = Wizard.Create("QM", "GL");
            confirmed.Confirm("\"001\",\"2026\"");
            Assert.Equal("\"001\",\"2026\"", confirmed.funcresult);
            Assert.True(confirmed.IsDisposed);
            FunctionWizard3 cancelled = Wizard.Create("QM", "GL");
            cancelled.Cancel();
            Assert.Null(cancelled.funcresult);
            Assert.True(cancelled.IsDisposed);
        }

        [Fact]
        public void CallServiceAnswersTheFszRowsForTheKeys()
        {
            FunctionWizard3 wizard = Wizard.Create("FS", "GL");
            string request = "<service classname=\"FunctionService\"><method methodname=\"GetFSZHandler\" paramnumber=\"2\"><param name=\"string\" value=\"fsz\"/><param name=\"string\" value=\"{0}\"/></method></service>";
            XmlDocument rows = new XmlDocument();
            // kc%b splits into k, c% and b, a % joining the letter before it; the
            // WebFunctionService stub names these 客户, 产品/存货分类 and 部门.
            rows.LoadXml(wizard.CallService(string.Format(request, "kc%b")));
            // Each param's first child is fields, whose tenth element is ParamName in the stub's
            // field order.
            XmlNodeList names = rows.SelectNodes("/root/*/*[1]/*[10]/@ParamName");
            Assert.Equal(3, names.Count);
            Assert.Equal("客户", names[0].Value);
            Assert.Equal("产品/存货分类", names[1].Value);
            Assert.Equal("部门", names[2].Value);
            Assert.Equal("", wizard.CallService(string.Format(request, "kq")));
        }

        [Fact]
        public void CallParamServiceHandsTheAccountConnectionOnlyWhenTheDatabaseIsNeeded()
        {
            FunctionWizard3 wizard = Wizard.Create("FS", "GL");
            string request = "<service classname=\"FunctionParamService\"><assembly assemblyname=\"\\UFSoft.U8.Function.XMLService.dll\" classname=\"FunctionParamService\"/><class/><method methodname=\"{0}\"/><params><param paramname=\"01\"/><param paramname=\"02\"/></params><isneeddb needdb=\"{1}\"/></service>";
            Registry.LocalMachine.CreateSubKey(Wizard.InstallKey).SetValue("", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            try
            {
                XmlDocument answer = new XmlDocument();
                // With needdb 1, the answer's connection row names database UFDATA_001_2026, which
                // carries account 001 and year 2026. The paramnames 01 and 02 come back as rows
                // parm1 and parm2, since the stub makes one row per element, coded by its name.
                answer.LoadXml(wizard.CallParamService(string.Format(request, "GetAccountChildren", "1")));
                Assert.Equal("server=dbhost;database=UFDATA_001_2026;uid=sa;password=secret", answer.SelectSingleNode("/root/list/row[code='connection']/name").InnerText);
                Assert.Equal("01", answer.SelectSingleNode("/root/list/row[code='parm1']/name").InnerText);
                Assert.Equal("02", answer.SelectSingleNode("/root/list/row[code='parm2']/name").InnerText);
                // With needdb 0 only the two param rows remain, and an unknown method gives an
                // empty answer.
                answer.LoadXml(wizard.CallParamService(string.Format(request, "GetChildren", "0")));
                Assert.Null(answer.SelectSingleNode("/root/list/row[code='connection']"));
                Assert.Equal(2, answer.SelectNodes("/root/list/row").Count);
                Assert.Equal("", wizard.CallParamService(string.Format(request, "GetNothing", "0")));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\UFSOFT", false);
            }
        }

        [Fact]
        public void HelpOpensTheInstalledHelpFileOrSaysThereIsNone()
        {
            FunctionWizard3 wizard = Wizard.Create("QM", "GL");
            // With the UFSOFT tree deleted there is no install folder, and HelpCHM reports that no
            // help file is installed.
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\UFSOFT", false);
            ArrayList messages = new ArrayList();
            using (Wizard.CloseMessageBoxes(messages, new ArrayList()))
            {
                wizard.HelpCHM();
            }
            Assert.Equal(new object[] { "帮助: 您没有安装帮助文件" }, messages.ToArray());

            string folder = Path.Combine(Path.GetTempPath(), "helpviewer" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string viewer = Path.Combine(folder, "viewer");
            // The viewer is a shell script that writes its first argument to viewer.out.
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > \"" + viewer + ".out\"\n");
            Process.Start("chmod", "+x " + viewer).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            Registry.LocalMachine.CreateSubKey(Wizard.InstallKey).SetValue("", folder);
            try
            {
                wizard.HelpCHM();
                // The viewer runs as its own process, so the test polls up to 50 times at 100 ms,
                // five seconds in all, for the file. It then waits 100 ms more for the write to
                // finish.
                for (int i = 0; i < 50 && !File.Exists(viewer + ".out"); i++)
                {
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);
                // The expected path is Help/UFSvr_zh-CN.chm under the install folder, with
                // backslashes turned into slashes so either separator passes.
                Assert.Equal(folder + "/Help/UFSvr_zh-CN.chm", File.ReadAllText(viewer + ".out").Trim().Replace("\\", "/"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\UFSOFT", false);
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
                Directory.Delete(folder, true);
            }
        }
    }
}
