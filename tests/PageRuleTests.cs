/*
 * Builds scripts with Wizard.Script from parameters made by hand and checks the text for each
 * linking rule. The rules covered are option order and keyword defaults, filter memos, parent and
 * child service calls, the 方式字 handlers, and enable, exclude and reference bindings. Ids come from
 * the parameter code lowercased without dots, so Top.A gives topa_RefEdit. The first argument of
 * Script, GL or HR, changes some of the output.
 */
using System;
using Xunit;
using P = FunctionReference.FunctionWizard3.Parameter;

namespace FunctionReference.Tests
{
    public class PageRuleTests
    {
        /// <summary>
        /// The memo's assembly, class and method reach the GetChildValue calls verbatim.
        /// </summary>
        private const string Memo = "<x><assembly>\\\\A.dll</assembly><class>C</class><method>M</method></x>";

        /// <summary>
        /// Each part is searched from one past where the previous one started, so parts may
        /// overlap; a missing part gives -1 and fails the assert.
        /// </summary>
        private static void InOrder(string script, params string[] parts)
        {
            int at = -1;
            foreach (string part in parts)
            {
                int next = script.IndexOf(part, at + 1, StringComparison.Ordinal);
                Assert.True(next > at, "not in order: " + part);
                at = next;
            }
        }

        /// <summary>
        /// Counts non-overlapping hits: aXbXc split on X gives three pieces, so the count is two.
        /// </summary>
        private static int Count(string script, string part)
        {
            return script.Split(new string[] { part }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void OptionsFollowTheirOrderAndKeywordsTheirDefaults()
        {
            // Though added out of order, the options come out by order number 1 to 5, with y shown
            // as 是 with value shi, n as 否, and 金额 with value 14.
            P amount = Wizard.Param("amt", 1);
            Wizard.Option(amount, 3, "金额");
            Wizard.Option(amount, 1, "y");
            Wizard.Option(amount, 2, "外币金额");
            Wizard.Option(amount, 4, "n");
            Wizard.Option(amount, 5, "季");
            // kind's default 月 is added as an option before 季, and the keyword checkbox starts
            // checked. Both the start code and kindk2b_c_click select index 1.
            P kind = Wizard.Param("kind.k2b", 2);
            kind.PDefault = "月";
            kind.UseCritic = "true";
            Wizard.Option(kind, 1, "季");
            P dept = Wizard.Param("dept.k1b", 3);
            dept.UseCritic = "true";
            P cust = Wizard.Param("cust", 4);
            cust.UseCritic = "true";
            string script = Wizard.Script("GL", amount, kind, dept, cust);
            InOrder(script, "new Option(\"是\",\"shi\")", "new Option(\"外币金额\",\"外币\")", "new Option(\"金额\",\"14\")", "new Option(\"否\",\"n\")", "new Option(\"季\",\"季\")", "amt_RefEdit\").selectedIndex = 0;");
            InOrder(script, "kindk2b_RefEdit\").options.add(new Option(\"月\",\"月\"))", "kindk2b_c\").checked = true;", "kindk2b_RefEdit\").options.add(new Option(\"季\",\"季\"))", "kindk2b_RefEdit\").selectedIndex = 1;kindk2b_c_click();");
            Assert.Contains("function kindk2b_c_click(){if(document.getElementById(\"kindk2b_c\").checked == true){document.getElementById(\"kindk2b_RefEdit\").selectedIndex = 1;", script);
            // dept.k1b fills from obj_bg.k1btext, while cust, with no suffix, fills from k3btext.
            InOrder(script, "function deptk1b_c_click(){", "deptk1b_RefEdit\").Text = obj_bg.k1btext;");
            InOrder(script, "function cust_c_click(){", "cust_RefEdit\").Text = obj_bg.k3btext;");
            Assert.Equal(2, Count(script, "forkeytype = forkeytype+\"0?\";"));
        }

        [Fact]
        public void FilterMemosBecomeTheReferenceFilters()
        {
            P code = Wizard.Param("km", 1);
            // A filter memo's a, b and c give the condition name, its value and sSQL: iyear, 2026
            // and fn_km here. dept's memo lacks b and gets an empty value.
            code.Reftype.RefID = "Code_AA";
            code.Reftype.SXml = "<f><a>iyear</a><b>2026</b><c>fn_km</c></f>";
            P plain = Wizard.Param("plain", 2);
            // Without a RefID, plain gets no BeforeBrowseWeb block despite its memo.
            plain.Reftype.SXml = "<f><a>x</a><b>y</b><c>z</c></f>";
            P item = Wizard.Param("item.k2b", 3);
            // An up link from Cls with filterhandler makes item's browse read keys from
            // cls_RefEdit, alert 请先选择 with Cls's label, and init with Refid_k2b_bg. item's init
            // call appears twice.
            Wizard.Up(item, "filterhandler", "Cls", "<f><a>code</a><c>fn</c></f>");
            P dept = Wizard.Param("dept", 4);
            dept.Reftype.RefID = "Dept_AA";
            dept.Reftype.SXml = "<f><a>code</a><c>fn_dept</c></f>";
            string script = Wizard.Script("GL", code, plain, item, dept);
            InOrder(script, "for=\"dept_RefEdit\"", "<Condition paramName='code' paramValue=''/>", "sSQL = \"fn_dept\"");
            InOrder(script, "event=\"BeforeBrowseWeb(sXMLFilterPara,sSQL,Cancel)\" for=\"km_RefEdit\"", "<Condition paramName='iyear' paramValue='2026'/>", "sSQL = \"fn_km\"");
            Assert.DoesNotContain("for=\"plain_RefEdit\"", script);
            InOrder(script, "for=\"itemk2b_RefEdit\"", "keys = document.getElementById(\"cls_RefEdit\").getAttribute(\"DisplayText\")", "if not isnull(keys) then", "MsgAlert \"请先选择\"&document.getElementById(\"cls_id1\").innerText", "init(document.OBJLogin,cstr(Refid_k2b_bg) ,false,cstr(strXMLFilter))");
            Assert.Equal(2, Count(script, "</Ref>\"\n\tcall document.getElementById(\"itemk2b_RefEdit\").init("));
        }

        [Fact]
        public void ConnectionMemosNameTheParameterServiceCalls()
        {
            P parent = Wizard.Param("Par", 1);
            // For a simple parent, sub starts disabled, and par's onchange calls GetChildValue
            // with the memo's names and flag "0", then FillContent on sub.
            Wizard.Down(parent, "simpleparenthandler", "sub");
            P sub = Wizard.Param("sub", 2);
            Wizard.Up(sub, "simpleparenthandler", "Par", Memo);
            string simple = Wizard.Script("GL", parent, sub);
            Assert.Contains("document.getElementById(\"sub_RefEdit\").Enabled = \"0\";document.getElementById(\"par_RefEdit\").onchange=par_dealSimparent;", simple);
            InOrder(simple, "function par_dealSimparent(){", "GetChildValue(\"\\\\A.dll\",\"C\",\"M\",paramarray,\"0\");FillContent(\"sub\",result);");

            // The two parents of c1 share one dealMultiParent, which reads both fields and calls
            // GetChildValue with flag "1" only when both have text.
            P p1 = Wizard.Param("p1", 1);
            Wizard.Down(p1, "multiparenthandler", "c1");
            P p2 = Wizard.Param("p2", 2);
            Wizard.Down(p2, "multiparenthandler", "c1");
            P c1 = Wizard.Param("c1", 3);
            Wizard.Up(c1, "multiparenthandler", "p1", Memo);
            Wizard.Up(c1, "multiparenthandler", "p2", Memo);
            string multi = Wizard.Script("GL", p1, p2, c1);
            Assert.Contains("for=\"p1_RefEdit\">\ncall p1_RefEdit_AfterBrowse(RstClass,RstGrid,sXML)", multi);
            InOrder(multi, "function dealMultiParent(){", "var p1 = document.getElementById(\"p2_RefEdit\").Text;", "if(p0!=\"\" &&p1!=\"\"){", "var result0=GetChildValue(\"\\\\A.dll\",\"C\",\"M\",paramarray,\"1\");FillContent(\"c1\",result0);");
            Assert.DoesNotContain("dealMultiParent1", multi);

            // Each child gets the same up link twice, yet bm1 is disabled only once. Three
            // children use GetChildValue1 and FillContent1 with all three; two children use
            // FillContent2.
            P m = Wizard.Param("m", 1);
            Wizard.Down(m, "m1parenthandler", "bm1");
            P[] three = new P[] { m, Wizard.Param("bm1", 2), Wizard.Param("bm2", 3), Wizard.Param("bm3", 4) };
            for (int i = 1; i < 4; i++)
            {
                Wizard.Up(three[i], "m1parenthandler", "m", Memo);
                Wizard.Up(three[i], "m1parenthandler", "m", Memo);
            }
            string m1 = Wizard.Script("GL", three);
            Assert.Equal(1, Count(m1, "bm1_RefEdit\").Enabled = \"0\";"));
            InOrder(m1, "function dealMultiParent1(){", "var result=GetChildValue1(\"\\\\A.dll\",\"C\",\"M\",paramarray,\"1\");FillContent1(\"bm1\",\"bm2\",\"bm3\",result);");
            Assert.Contains("FillContent2(\"bm1\",\"bm2\",result);", Wizard.Script("GL", three[0], three[1], three[2]));
        }

        [Fact]
        public void FszVariantsRebuildTheRowsFromTheKeys()
        {
            // fs.bm becomes fsbm. Clicking its row or focusing it sends fs's DisplayText to
            // GetFSZHandler and then adds rows to paramList with GL; leaving fs deletes rows from
            // paramList.
            P keys = Wizard.Param("fs", 1);
            Wizard.Down(keys, "fszhandler", "fs.bm");
            P rows = Wizard.Param("fs.bm", 2);
            Wizard.Up(rows, "fszhandler", "fs", "");
            string fsz = Wizard.Script("GL", keys, rows);
            Assert.Contains("document.getElementById(\"fsbm_id\").onclick=fsbm_dealFSZ;document.getElementById(\"fsbm_RefEdit\").onfocus=fsbm_dealFSZ;", fsz);
            Assert.Contains("document.getElementById(\"fs_RefEdit\").onblur=fsbm_dealFSZUp;", fsz);
            InOrder(fsz, "function fsbm_dealFSZ(){var keys = document.getElementById(\"fs_RefEdit\").DisplayText;", "GetFSZHandler(\"fs\", keys);", "AddRows(\"paramList\",rowid,paramlist,\"GL\");");
            InOrder(fsz, "function fsbm_dealFSZUp(){", "DelRows(\"paramList\",\"fsbm_RefEdit\");");

            // For GL the child bm is set up by RefControlInit as 部门; for HR it becomes a read-only
            // input showing 部门.
            P way = Wizard.Param("cxfs", 1);
            Wizard.Down(way, "fszhandler_1", "bm");
            string general = Wizard.Script("GL", way);
            string hr = Wizard.Script("HR", way);
            Assert.Contains("document.getElementById(\"cxfs_RefEdit\").onblur=cxfs_dealfsz1;", general);
            Assert.Contains("RefControlInit(\"bm_RefEdit\",\"部门\")", general);
            Assert.Contains("id='bm_RefEdit' readOnly  value='部门'", hr);
            Assert.DoesNotContain("RefControlInit(\"bm_RefEdit\",\"部门\")", hr);

            // fszhandler_3 branches on key length, 1 giving kbm1 as 部门 and 3 giving kbm3 as 客户,
            // and ends with a prompt for 1 to 3 characters.
            P three = Wizard.Param("k.cxfs", 1);
            Wizard.Down(three, "fszhandler_3", "k.bm1");
            string fsz3 = Wizard.Script("GL", three);
            Assert.Contains("document.getElementById(\"kcxfs_RefEdit\").onblur=kcxfs_dealfsz3;", fsz3);
            InOrder(fsz3, "function kcxfs_dealfsz3(){", "if(keylength==1)", "RefControlInit(\"kbm1_RefEdit\",\"部门\")", "else if(keylength==3)", "RefControlInit(\"kbm3_RefEdit\",\"客户\")", "请输入1-3个字符！");
        }

        [Fact]
        public void LinkageHandlersBindTheirEvents()
        {
            // u stays disabled until Top.A's field has text on blur, and i is reset to its first
            // option and disabled; neither needs a down link on Top.A.
            P top = Wizard.Param("Top.A", 1);
            P usable = Wizard.Param("u", 2);
            Wizard.Up(usable, "usablehandler", "Top.A", "");
            P inusable = Wizard.Param("i", 3);
            Wizard.Up(inusable, "inusablehandler", "Top.A", "");
            string usability = Wizard.Script("GL", top, usable, inusable);
            Assert.Contains("document.getElementById(\"topa_RefEdit\").onblur =topa_dealusable;document.getElementById(\"u_RefEdit\").disabled=true;", usability);
            InOrder(usability, "function topa_dealusable(){if(document.getElementById(\"topa_RefEdit\").Text != \"\"){document.getElementById(\"u_RefEdit\").disabled = false;}");
            Assert.Contains("document.getElementById(\"i_RefEdit\").selectedIndex = 0;document.getElementById(\"i_RefEdit\").disabled = true;", usability);

            // The exclude handlers run both ways, each reading the other's value, though only e1
            // has the down link.
            P e1 = Wizard.Param("e1", 1);
            Wizard.Down(e1, "excludehandler", "e2");
            P e2 = Wizard.Param("e2", 2);
            Wizard.Up(e2, "excludehandler", "e1", "");
            string exclude = Wizard.Script("GL", e1, e2);
            Assert.Contains("document.getElementById(\"e1_RefEdit\").onblur=e1_dealexclude;", exclude);
            InOrder(exclude, "function e1_dealexclude(){", "var uppval = document.getElementById(\"e2_RefEdit\").value;", "function e2_dealexclude(){", "var uppval = document.getElementById(\"e1_RefEdit\").value;");

            // Two down links still give m1 one blur binding and one handler. That handler acts
            // when m2 or m3 has text, where the multiparent check needs both.
            P m1 = Wizard.Param("m1", 1);
            Wizard.Down(m1, "mexcludehandler", "m2");
            Wizard.Down(m1, "mexcludehandler", "m3");
            P m2 = Wizard.Param("m2", 2);
            Wizard.Up(m2, "mexcludehandler", "m1", "");
            P m3 = Wizard.Param("m3", 3);
            Wizard.Up(m3, "mexcludehandler", "m1", "");
            string mexclude = Wizard.Script("GL", m1, m2, m3);
            Assert.Equal(1, Count(mexclude, "document.getElementById(\"m1_RefEdit\").onblur=m1_dealmexclude;"));
            Assert.Equal(1, Count(mexclude, "function m1_dealmexclude(){"));
            InOrder(mexclude, "function m1_dealmexclude(){", "var p0 = document.getElementById(\"m2_RefEdit\").Text;", "var p1 = document.getElementById(\"m3_RefEdit\").Text;", "if(p0!=\"\" ||p1!=\"\"){");
            InOrder(mexclude, "function m2_dealmexclude(){", "var p0 = document.getElementById(\"m1_RefEdit\").Text;");
            // m1 alone, with its children absent from the list, gets no mexclude handler.
            Assert.DoesNotContain("_dealmexclude(){", Wizard.Script("GL", m1));

            // Repeatable r opens AddButton on row click or focus instead of InitRefEdit, and l,
            // with Edit false, gets no InitRefEdit. o is initialised with its RefID and an empty
            // third argument.
            P repeat = Wizard.Param("r", 1);
            repeat.Repeatable = "true";
            repeat.Reftype.RefID = "Person_AA";
            P locked = Wizard.Param("l", 2);
            locked.Edit = "false";
            locked.Reftype.RefID = "Person_AA";
            P open = Wizard.Param("o", 3);
            open.Reftype.RefID = "Person_AA";
            string refs = Wizard.Script("GL", repeat, locked, open);
            Assert.Contains("document.getElementById(\"r_id\").onclick = AddButton;document.getElementById(\"r_RefEdit\").onfocus = AddButton;", refs);
            Assert.DoesNotContain("InitRefEdit(\"r_RefEdit\"", refs);
            Assert.DoesNotContain("InitRefEdit(\"l_RefEdit\"", refs);
            Assert.Contains("InitRefEdit(\"o_RefEdit\",\"Person_AA\",\"\");", refs);
        }
    }
}
