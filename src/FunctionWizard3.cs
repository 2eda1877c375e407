/*
 * Shows a parameter-entry dialog for one function inside a WinForms WebBrowser. On Load it adjusts
 * two per-user Internet Settings values, fetches the function's parameter XML through a reflected
 * static service, parses it into Parameter objects and writes a generated HTML page whose
 * JavaScript and VBScript drive ActiveX reference edits. The page reaches back into the form
 * through expando properties on the document (OBJLogin, MainForm, FUNCID), calling Confirm,
 * Cancel, HelpCHM, CallService and CallParamService. Hidden inputs and script globals in the page
 * hold its shared state. Confirm stores the comma-joined argument string in funcresult and closes;
 * closing restores the changed zone setting.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices.Expando;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using UFSoft.U8.BPM.Common;

namespace FunctionReference
{
    /// <summary>
    /// The form's only child control is a panel hosting the browser. Everything the user sees is
    /// HTML built as strings by the Gen and Generate methods below, so an element id written by one
    /// method must match the id that script emitted by another method looks up: &lt;code&gt;_id for
    /// a row, &lt;code&gt;_id1, _id2 and _id3 for its cells, &lt;code&gt;_RefEdit for the value
    /// control and &lt;code&gt;_c for the critic checkbox.
    /// </summary>
    public class FunctionWizard3 : Form
    {
        /// <summary>
        /// Login object passed in as is; the constructor and CallParamService cast it to the login
        /// class for account, year and server, and InitForm exposes it to the page as
        /// document.OBJLogin for InitRefEdit.
        /// </summary>
        private object objLogin;
        /// <summary>
        /// Session passed as the first argument of every reflected service call, and the source of
        /// the DW password in CallParamService.
        /// </summary>
        private IU8DSSSession aSession;
        /// <summary>
        /// Sent to GetFunctionParameters, used as the MsgBox title of every MsgAlert in the page,
        /// and exposed to page script as document.FUNCID.
        /// </summary>
        private string funcID;
        private string funcName;
        /// <summary>
        /// Sent to GetFunctionParameters and baked into generated script; the value "HR" turns
        /// department and staff rows into read-only text boxes instead of reference controls.
        /// </summary>
        private string bizScenario;
        /// <summary>
        /// Argument string handed back by the page's confirm button through Confirm; it stays null
        /// when the form closes any other way, so the caller can tell confirm from cancel.
        /// </summary>
        public string funcresult;
        /// <summary>
        /// Set true only on the path where the function has no parameters and the form closes
        /// itself before showing a page.
        /// </summary>
        public bool isClose;
        /// <summary>
        /// Login account id, prefilled by window_onload into the parameter named 账套号.
        /// </summary>
        private string accountNumber;
        /// <summary>
        /// Login year, prefilled by window_onload into the parameter named 账套年度.
        /// </summary>
        private string accountYear;
        /// <summary>
        /// Original value of zone 2 setting 1201, saved by ModifyTheSecurity just before it wrote
        /// 0; null means nothing was changed, and FormClosed then restores nothing.
        /// </summary>
        private object trustedActiveX;
        /// <summary>
        /// Hosts the generated page; InitForm writes into its DOM directly and FormClosed disposes
        /// it.
        /// </summary>
        private WebBrowser axWebBrowser1;
        private Panel CTable;
        /// <summary>
        /// Designer container; InitializeComponent never creates it, so it stays null and Dispose
        /// skips it.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Builds the controls first, then stores the arguments. The casts of objLogin throw
        /// InvalidCastException when the caller passes any other login type. No page is built here;
        /// that waits for the Load handler, so the account values read below are ready before
        /// GenWinLoad embeds them in script.
        /// </summary>
        public FunctionWizard3(object objLogin, IU8DSSSession aSession, string fID, string fName, string biz)
        {
            InitializeComponent();
            this.objLogin = objLogin;
            this.aSession = aSession;
            funcID = fID;
            funcName = fName;
            bizScenario = biz;
            isClose = false;
            // Account id and year are read once and later written as string literals into
            // window_onload, so changing the login after construction has no effect on the page.
            accountNumber = ((U8Login._clsLogin)objLogin).cAcc_Id;
            accountYear = ((U8Login._clsLogin)objLogin).cIYear;
        }

        /// <summary>
        /// Builds and shows the page: fetch the parameter XML, parse it, generate HTML, write it
        /// into a placeholder document, then attach the host objects and run window_onload. The
        /// Load handler calls it once, after ModifyTheSecurity.
        /// </summary>
        private void InitForm()
        {
            // Three arguments take the three-argument branch of the params InvokeMethod overload;
            // that overload catches nothing, so a reflection or service failure propagates out of
            // the Load handler.
            string paramXml = InvokeMethod("GetFunctionParameters", new object[] { aSession, funcID, bizScenario });
            // An empty reply means the function has no parameters: the user is told so, isClose is
            // set for the caller, and the form closes before any page is built.
            if (paramXml == "")
            {
                MessageBox.Show("目前函数没有参照！", "函数参照", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                isClose = true;
                Close();
                return;
            }
            // Parameters come back in document order; GenerateHTML and its helpers put them into
            // Order sequence themselves.
            ArrayList paramList = DealXML(paramXml);
            string html = GenerateHTML(paramList);
            // The generated markup is not assigned through DocumentText; a placeholder is set and
            // the full page is then written into the placeholder's DOM with writeln.
            axWebBrowser1.DocumentText = "<html></html>";
            mshtml.IHTMLDocument2 document = axWebBrowser1.Document.DomDocument as mshtml.IHTMLDocument2;
            document.writeln(new object[] { html });
            // execScript on the page's window runs script from the host side: first window_onload,
            // then the overflow change.
            mshtml.IHTMLWindow2 window = document.parentWindow;
            // Expando properties on the document are the page's way to reach host objects; script
            // reads them as document.OBJLogin, document.MainForm and document.FUNCID.
            IExpando expando = (IExpando)document;
            PropertyInfo loginProperty = expando.AddProperty("OBJLogin");
            // OBJLogin is attached before window_onload runs because window_onload calls
            // InitRefEdit, which hands document.OBJLogin to each reference control's init.
            loginProperty.SetValue(document, objLogin, null);
            window.execScript("window_onload()", "javascript");
            // Page scrolling starts hidden; ShowAll turns it back on only while the rows after the
            // eighth are shown.
            window.execScript("document.body.style.overflow='hidden'", "javascript");
            // MainForm and FUNCID are attached after window_onload has run, so script reached from
            // window_onload cannot use them; the calls into MainForm come from later user events
            // such as the buttons and the dynamic-row handlers.
            PropertyInfo formProperty = expando.AddProperty("MainForm");
            formProperty.SetValue(document, this, null);
            PropertyInfo funcProperty = expando.AddProperty("FUNCID");
            funcProperty.SetValue(document, funcID, null);
            // The body's border is removed from the host side once the page is in place.
            mshtml.IHTMLElement body = document.body;
            body.style.borderStyle = "none";
        }

        /// <summary>
        /// Turns the parameter XML into Parameter objects, one per child of the root, in document
        /// order. Every read is positional: a parameter node's children are fields, parents, ref
        /// and children in that order. A missing node or attribute throws NullReferenceException,
        /// and a non-element node where an element is expected throws InvalidCastException, so a
        /// malformed reply fails InitForm instead of being skipped.
        /// </summary>
        private ArrayList DealXML(string strXML)
        {
            ArrayList paramList = new ArrayList();
            XmlDocument document = new XmlDocument();
            // With XmlResolver null the parser does not fetch any external DTD or entity the reply
            // might reference.
            document.XmlResolver = null;
            document.LoadXml(strXML);
            XmlElement root = document.DocumentElement;
            int count = root.ChildNodes.Count;
            for (int i = 0; i < count; i++)
            {
                Parameter param = new Parameter();
                XmlElement paramNode = (XmlElement)root.ChildNodes[i];
                // Field values are the first attribute of each of the twelve field nodes, read by
                // index, so the service must emit them in this order: ParamCode, Order, AArray,
                // DataType, Optional, Repeatable, PDefault, HasOption, Edit, ParamName, ParamDes,
                // UseCritic. AddRows in the page relies on the same positions 0, 9 and 10.
                XmlElement fields = (XmlElement)paramNode.ChildNodes[0];
                param.ParamCode = fields.ChildNodes[0].Attributes[0].Value;
                param.Order = fields.ChildNodes[1].Attributes[0].Value;
                param.AArray = fields.ChildNodes[2].Attributes[0].Value;
                param.DataType = fields.ChildNodes[3].Attributes[0].Value;
                param.Optional = fields.ChildNodes[4].Attributes[0].Value;
                param.Repeatable = fields.ChildNodes[5].Attributes[0].Value;
                param.PDefault = fields.ChildNodes[6].Attributes[0].Value;
                param.HasOption = fields.ChildNodes[7].Attributes[0].Value;
                param.Edit = fields.ChildNodes[8].Attributes[0].Value;
                param.ParamName = fields.ChildNodes[9].Attributes[0].Value;
                param.ParamDes = fields.ChildNodes[10].Attributes[0].Value;
                param.UseCritic = fields.ChildNodes[11].Attributes[0].Value;

                // Parent nodes are read from their second and third attributes (indexes 1 and 2),
                // unlike the field nodes, so each parent node's first attribute is skipped.
                XmlElement parents = (XmlElement)paramNode.ChildNodes[1];
                param.Parents.PFun.FunName = parents.ChildNodes[0].Attributes[1].Value;
                param.Parents.PFun.FunAlia = parents.ChildNodes[0].Attributes[2].Value;
                param.Parents.PBizType.TypeName = parents.ChildNodes[1].Attributes[1].Value;

                // The ref node carries its values directly as attributes. RefID is later tested
                // against "" to choose between a reference control and a plain edit, and SXml
                // against "" to decide whether GenerateInitFilter runs.
                XmlElement refNode = (XmlElement)paramNode.ChildNodes[2];
                RefType refType = new RefType();
                refType.RefID = refNode.Attributes[0].Value;
                refType.RefName = refNode.Attributes[1].Value;
                refType.SXml = refNode.Attributes[2].Value;
                param.Reftype = refType;

                // The children node must hold three lists in this order: options, upstream
                // connections and downstream connections. Each list may be empty, but all three
                // must be present, or the cast of a null node fails.
                XmlElement children = (XmlElement)paramNode.ChildNodes[3];
                XmlElement optionNodes = (XmlElement)children.ChildNodes[0];
                // Options are stored in document order; GenWinLoad re-sorts them by Optionorder
                // when it fills a SELECT.
                for (int n = 0; n < optionNodes.ChildNodes.Count; n++)
                {
                    ChildOptions option = new ChildOptions();
                    option.Optionorder = optionNodes.ChildNodes[n].Attributes[0].Value;
                    option.Optionvalue = optionNodes.ChildNodes[n].Attributes[1].Value;
                    param.Children.ChOption.Add(option);
                }
                XmlElement upNodes = (XmlElement)children.ChildNodes[1];
                // Each upstream connection names the parameter it depends on (UpParam), a memo,
                // and the handler keyword that GenWinLoad and GenWinScript switch on.
                for (int n = 0; n < upNodes.ChildNodes.Count; n++)
                {
                    ChildConns conn = new ChildConns();
                    conn.UpParam = upNodes.ChildNodes[n].Attributes[0].Value;
                    conn.Parammemo = upNodes.ChildNodes[n].Attributes[1].Value;
                    conn.ConnTypeHandler = upNodes.ChildNodes[n].Attributes[2].Value;
                    conn.Connmemo = upNodes.ChildNodes[n].Attributes[3].Value;
                    param.Children.ChConn.Add(conn);
                }
                XmlElement downNodes = (XmlElement)children.ChildNodes[2];
                // Each downstream connection names a dependent parameter and a handler keyword;
                // these lists tell a parameter which scripts it must carry for the parameters that
                // depend on it.
                for (int n = 0; n < downNodes.ChildNodes.Count; n++)
                {
                    ChildConnsDown down = new ChildConnsDown();
                    down.Downstream = downNodes.ChildNodes[n].Attributes[0].Value;
                    down.Parammemo = downNodes.ChildNodes[n].Attributes[1].Value;
                    down.ConnTypeHandler = downNodes.ChildNodes[n].Attributes[2].Value;
                    down.Connmemo = downNodes.ChildNodes[n].Attributes[3].Value;
                    param.Children.ChConnDown.Add(down);
                }
                paramList.Add(param);
            }
            return paramList;
        }

        /// <summary>
        /// Calls a static method of the service type by name through reflection, passing two or
        /// three of the given arguments. Any length other than two takes the three-argument path,
        /// so zero or one arguments throw IndexOutOfRangeException. Type.GetType returns null when
        /// the type cannot be resolved, which makes GetMethod throw; nothing is caught here. The
        /// cast to string throws when the method returns another type.
        /// </summary>
        private string InvokeMethod(string methodName, params object[] theParams)
        {
            Type serviceType = Type.GetType("UFSoft.U8.Function.XMLService.WebFunctionService, UFSoft.U8.Function.XMLService,Version=1.0.0.0, Culture=neutral, PublicKeyToken=1a6e7b51d591592c");
            MethodInfo method = serviceType.GetMethod(methodName);
            object result;
            if (theParams.Length == 2)
            {
                result = method.Invoke(null, new object[] { theParams[0], theParams[1] });
            }
            else
            {
                result = method.Invoke(null, new object[] { theParams[0], theParams[1], theParams[2] });
            }
            return (string)result;
        }

        /// <summary>
        /// Concatenates the page in a fixed order: the head opening, every script block (the last
        /// of which closes the head), the body, then the closing html tag. Every function is
        /// therefore defined before any body element that names it in an event attribute.
        /// </summary>
        private string GenerateHTML(ArrayList paramList)
        {
            string html = "";
            html += GenerateHead();
            html += GenerateScript(paramList);
            html += GenerateTable(paramList);
            html += GenerateEnd();
            return html;
        }

        /// <summary>
        /// Leaves the head element open; GenerateScript appends the closing head tag after its last
        /// script block.
        /// </summary>
        private string GenerateHead()
        {
            return "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\"><title></title>";
        }

        private string GenerateEnd()
        {
            return "</html>";
        }

        /// <summary>
        /// Builds all script blocks of the head. PreProcess output goes into the first block
        /// because pArray and the obj_bg and Refid globals must exist before any other function
        /// reads them. The rest are function definitions whose relative order does not matter to
        /// callers, which only run after the whole page is written.
        /// </summary>
        private string GenerateScript(ArrayList paramList)
        {
            string script = "";
            script += "<script language=\"javascript\">";
            script += PreProcess(paramList);
            script += "</script>";
            script += GenerateRefInit();
            script += GenWinLoad(paramList);
            script += GenWinScript(paramList);
            script += GenConfirm();
            script += GenRefresh();
            script += GenClose();
            script += GenHelp();
            script += GenPreview();
            script += GenGetValue();
            script += GenFSZHandler();
            script += GenGetValue1();
            script += GenFillContent();
            script += GenFillContent1();
            script += GenFillContent2();
            script += GenShowAll();
            script += GenDelRows();
            script += GenAddRows();
            script += GenRefControl();
            script += GenerateRefControlInit();
            script += GenChangeRow1();
            script += GenChangeRow3();
            // The function id becomes the title of every MsgAlert box.
            script += GenerateMessageBox(funcID);
            // Closes the head opened by GenerateHead.
            script += "</head>";
            return script;
        }

        /// <summary>
        /// Emits the body: a title label, the parameter table, the show-more button, a preview
        /// area, the four action buttons and four hidden inputs used as page state. The critic
        /// layout is chosen for the whole table when any parameter has UseCritic "true"; it adds a
        /// fourth column of checkboxes and otherwise differs only in table border, widths and
        /// button borders.
        /// </summary>
        private string GenerateTable(ArrayList paramList)
        {
            string html = "";
            bool useCritic = IsUseCritic(paramList);
            int count = paramList.Count;
            if (!useCritic)
            {
                // The body's onload attribute names window_onload, the same function InitForm runs
                // through execScript.
                html += "<body language=\"javascript\" onload=\"window_onload()\" oncontextmenu=\"return false\" bgcolor=#d4d0c8 ms_positioning=\"GridLayout\">";
                html += "<label style=\"FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 85px;FONT-FAMILY: 宋体; HEIGHT: 20px; BACKGROUND-COLOR: #d4d0c8; TEXT-ALIGN: center\"";
                html += ">请您输入参数</label>";
                html += "<table  bordercolordark=\"#ccccff\" style=\"BORDER-RIGHT: black thin solid; BORDER-TOP: black thin solid; BORDER-LEFT: black thin solid; BORDER-BOTTOM: black thin solid\">";
                html += tableHead();
                html += "<tbody id=\"paramList\">";
                // Rows are emitted in Order sequence, not list order: slot k takes the first
                // parameter whose Order parses to k+1. Orders "2","1","3" give rows 1, 2, 3; a
                // parameter whose Order lies outside 1..count, or a second one with the same
                // Order, gets no row. Convert.ToInt32 throws FormatException on a non-numeric
                // Order.
                for (int order = 0; order < count; order++)
                {
                    foreach (Parameter param in paramList)
                    {
                        if (Convert.ToInt32(param.Order) == order + 1)
                        {
                            html += tableBody(param);
                            break;
                        }
                    }
                }
                html += "</tbody></table>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                // The button's label is ShowAll's state, toggling between 更多 and 收拢; window_onload
                // disables the button when there are eight or fewer parameters.
                html += "<INPUT type=\"button\" id=\"showall\"  style=\"FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px; BACKGROUND-COLOR: #d4d0c8; TEXT-ALIGN: center;border-right: #9f9f9f 1px solid;border-top: #9f9f9f 1px solid;border-left: #9f9f9f 1px solid; border-bottom: #9f9f9f 1px solid;\"  value=\"更多\" onclick = \"ShowAll()\">";
                html += "<p><label style=\"FONT-SIZE: 9pt; FONT-FAMILY: 宋体\">录入结果预览</label>";
                // Target of preview(), which writes the assembled argument string here without
                // confirming.
                html += "<div id=\"result\" style=\"WIDTH: 500px; COLOR: #3333ff; HEIGHT: 30px; BACKGROUND-COLOR: #ccffff\"></div>";
                html += "<INPUT style=\"FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px; BACKGROUND-COLOR: #d4d0c8; TEXT-ALIGN: center;border-right: #9f9f9f 1px solid;border-top: #9f9f9f 1px solid;border-left: #9f9f9f 1px solid; border-bottom: #9f9f9f 1px solid;\"";
                html += "type=\"button\" value=\"预览\" onclick=\"preview()\"><P>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                // menu1 runs backto2 (validate, then MainForm.Confirm); menu2 runs gengxin, menu3
                // runs tuichu (MainForm.Cancel) and menu4 runs help (MainForm.HelpCHM).
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input id=\"menu1\" type=\"button\" style=\"BACKGROUND-COLOR: #d4d0c8;FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px;  TEXT-ALIGN: center;\"";
                html += "onclick=\"backto2()\" value=\"确定\" >&nbsp;";
                html += "<input id=\"menu2\" type=\"button\" style=\"BACKGROUND-COLOR: #d4d0c8;FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px;  TEXT-ALIGN: center;\"";
                html += "onclick=\"gengxin()\" value=\"刷新\" >&nbsp;";
                html += "<input id=\"menu3\" type=\"button\" style=\"BACKGROUND-COLOR: #d4d0c8;FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px;  TEXT-ALIGN: center;\"";
                html += "onclick=\"tuichu()\" value=\"取消\" >&nbsp;";
                html += "<input id=\"menu4\" type=\"button\" style=\"BACKGROUND-COLOR: #d4d0c8;FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px;  TEXT-ALIGN: center;\"";
                html += "onclick=\"help()\" value=\"帮助\"></P>";
                // Hidden inputs hold page state as text: FSZ_keys the last keys that built dynamic
                // rows, newrowid a "?"-terminated list of control ids added by AddRows,
                // mustNotNull a "?"-terminated list of required control ids, isRefid one "0?" or
                // "1?" entry per parameter.
                html += "<INPUT id=\"FSZ_keys\" style=\"LEFT: 574px; POSITION: absolute; TOP: 329px\" type=\"hidden\">";
                html += "<INPUT id=\"newrowid\" style=\"LEFT: 574px; POSITION: absolute; TOP: 328px\" type=\"hidden\">";
                html += "<INPUT id=\"mustNotNull\" style=\"LEFT: 576px; POSITION: absolute; TOP: 328px\" type=\"hidden\">";
                html += "<INPUT id=\"isRefid\" style=\"LEFT: 575px; POSITION: absolute; TOP: 327px\" type=\"hidden\"></p>";
                html += "</body>";
            }
            else
            {
                // Same structure as the other branch, with the four-column header and
                // tableBodyCritic rows; element ids and hidden inputs are identical, so the
                // scripts work with either layout.
                html += "<body language=\"javascript\" onload=\"window_onload()\" oncontextmenu=\"return false\" bgcolor=#d4d0c8 ms_positioning=\"GridLayout\">";
                html += "<label style=\"FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 85px;FONT-FAMILY: 宋体; HEIGHT: 20px; BACKGROUND-COLOR: #d4d0c8; TEXT-ALIGN: center\"";
                html += ">请您输入参数</label>";
                html += "<table bordercolordark=\"#ccccff\" >";
                html += tableHeadCritic();
                html += "<tbody id=\"paramList\">";
                // Same Order-sequence loop as the other branch, so row order and pArray order
                // agree in both layouts.
                for (int order = 0; order < count; order++)
                {
                    foreach (Parameter param in paramList)
                    {
                        if (Convert.ToInt32(param.Order) == order + 1)
                        {
                            html += tableBodyCritic(param);
                            break;
                        }
                    }
                }
                html += "</tbody></table>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "<INPUT type=\"button\" id=\"showall\"  style=\"FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px; BACKGROUND-COLOR: #d4d0c8; TEXT-ALIGN: center;border-right: #9f9f9f 1px solid;border-top: #9f9f9f 1px solid;border-left: #9f9f9f 1px solid; border-bottom: #9f9f9f 1px solid;\"  value=\"更多\" onclick = \"ShowAll()\">";
                html += "<p><label style=\"FONT-SIZE: 9pt; FONT-FAMILY: 宋体\">录入结果预览</label>";
                html += "<div id=\"result\" style=\"WIDTH: 500px; COLOR: #3333ff; HEIGHT: 30px; BACKGROUND-COLOR: #ccffff\"></div>";
                html += "<INPUT style=\"FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px; BACKGROUND-COLOR: #d4d0c8; TEXT-ALIGN: center;\"";
                html += "type=\"button\" value=\"预览\" onclick=\"preview()\"><P>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
                html += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input id=\"menu1\" type=\"button\" style=\"FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px;  TEXT-ALIGN: center;border-right: #9f9f9f 1px solid;border-top: #9f9f9f 1px solid;border-left: #9f9f9f 1px solid; border-bottom: #9f9f9f 1px solid;\"";
                html += "onclick=\"backto2()\" value=\"确定\" >&nbsp;";
                html += "<input id=\"menu2\" type=\"button\" style=\"FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px;  TEXT-ALIGN: center;\"";
                html += "onclick=\"gengxin()\" value=\"刷新\" >&nbsp;";
                html += "<input id=\"menu3\" type=\"button\" style=\"FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px;  TEXT-ALIGN: center;\"";
                html += "onclick=\"tuichu()\" value=\"取消\" >&nbsp;";
                html += "<input id=\"menu4\" type=\"button\" style=\"FONT-SIZE: 9pt; VERTICAL-ALIGN: baseline; WIDTH: 45px; CURSOR: hand; FONT-FAMILY: 宋体; HEIGHT: 20px;  TEXT-ALIGN: center;\"";
                html += "onclick=\"help()\" value=\"帮助\"></P>";
                html += "<INPUT id=\"FSZ_keys\" style=\"LEFT: 574px; POSITION: absolute; TOP: 329px\" type=\"hidden\">";
                html += "<INPUT id=\"newrowid\" style=\"LEFT: 574px; POSITION: absolute; TOP: 328px\" type=\"hidden\">";
                html += "<INPUT id=\"mustNotNull\" style=\"LEFT: 576px; POSITION: absolute; TOP: 328px\" type=\"hidden\">";
                html += "<INPUT id=\"isRefid\" style=\"LEFT: 575px; POSITION: absolute; TOP: 327px\" type=\"hidden\"></p>";
                html += "</body>";
            }
            return html;
        }

        /// <summary>
        /// Header for the three-column layout: name, description and value.
        /// </summary>
        private static string tableHead()
        {
            string html = "";
            html += "<thead bgcolor=\"#cccccc\">";
            html += "<tr>";
            html += "<td width=100 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            html += "参数名称";
            html += "</td>";
            html += "<td width=100 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            html += "参数说明";
            html += "</td>";
            html += "<td width=200 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            html += "参数值";
            html += "</td>";
            html += "</tr>";
            html += "</thead>";
            return html;
        }

        /// <summary>
        /// Adds a fourth header cell for the column holding each parameter's _c checkbox.
        /// </summary>
        private static string tableHeadCritic()
        {
            string html = "";
            html += "<thead bgcolor=\"#cccccc\">";
            html += "<tr>";
            html += "<td width=100 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            html += "参数名称";
            html += "</td>";
            html += "<td width=100 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            html += "参数说明";
            html += "</td>";
            html += "<td width=200 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            html += "参数值";
            html += "</td>";
            html += "<td width=100 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            html += "使用关键字";
            html += "</td>";
            html += "</tr>";
            html += "</thead>";
            return html;
        }

        /// <summary>
        /// Removes dots from a parameter code to form an element id prefix. Split is capped at five
        /// parts, so only the first four dots are removed: "a.b.c" gives "abc", but "a.b.c.d.e.f"
        /// gives "abcde.f". Other generators strip every dot with Replace, so their ids agree only
        /// for codes with at most four dots.
        /// </summary>
        private static string dealID(string paramCode)
        {
            string id = "";
            string[] parts = paramCode.Split(".".ToCharArray(), 5);
            foreach (string part in parts)
            {
                id += part;
            }
            return id;
        }

        /// <summary>
        /// Writes one table row for a parameter using the page-wide id scheme. The code is
        /// lowercased before dealID, which matches the lowercased codes the script generators
        /// build.
        /// </summary>
        private string tableBody(Parameter param)
        {
            string html = "";
            string id = dealID(param.ParamCode.ToLower());
            // The row id <code>_id lets window_onload and ShowAll hide it and lets the FSZ
            // handlers attach click events and insert rows after it.
            html = html + "<tr id=\"" + id + "_id\">";
            html = html + "<td id=\"" + id + "_id1\"  width=150 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            html += param.ParamName;
            html += "</td>";
            html = html + "<td id=\"" + id + "_id2\"  width=150 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            html += param.ParamDes;
            html += "</td>";
            // A parameter with a reference id gets RefType 1; otherwise RefType is 2 when DataType
            // is 3 and 0 for anything else. window_onload may later replace this control entirely
            // with a read-only input or a SELECT.
            if (param.Reftype.RefID != "")
            {
                html = html + "<td id=\"" + id + "_id3\" style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
                html += dealRef(id + "_RefEdit", "1");
                html += "</td>";
            }
            else
            {
                html = html + "<td id=\"" + id + "_id3\" style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
                // Convert.ToInt32 throws FormatException when DataType is not numeric, so every
                // parameter without a RefID needs a numeric DataType.
                html += dealRef(id + "_RefEdit", (Convert.ToInt32(param.DataType) == 3 ? 2 : 0).ToString());
                html += "</td>";
            }
            html += "</tr>";
            return html;
        }

        /// <summary>
        /// Writes the same row as tableBody with 100-pixel cells plus a fourth cell. When UseCritic
        /// is "true" that cell holds checkbox &lt;code&gt;_c whose click calls
        /// &lt;code&gt;_c_click, which GenWinScript emits for exactly the parameters with UseCritic
        /// "true"; otherwise an empty box keeps the column width.
        /// </summary>
        private string tableBodyCritic(Parameter param)
        {
            string html = "";
            string id = dealID(param.ParamCode.ToLower());
            html = html + "<tr id=\"" + id + "_id\">";
            html = html + "<td id=\"" + id + "_id1\"  width=100 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            html += param.ParamName;
            html += "</td>";
            html = html + "<td id=\"" + id + "_id2\"  width=100 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            html += param.ParamDes;
            html += "</td>";
            if (param.Reftype.RefID != "")
            {
                html = html + "<td id=\"" + id + "_id3\" style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
                html += dealRef(id + "_RefEdit", "1");
                html += "</td>";
            }
            else
            {
                html = html + "<td id=\"" + id + "_id3\" style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
                html += dealRef(id + "_RefEdit", (Convert.ToInt32(param.DataType) == 3 ? 2 : 0).ToString());
                html += "</td>";
            }
            html += "</td>";
            html = html + "<td id=\"" + id + "_id4\"  width=100 style=\"font-size:9pt;font-family:宋体;color:#000000;\">";
            // The comparison is case-sensitive, so only the exact string "true" gets a checkbox.
            if (param.UseCritic == "true")
            {
                html = html + "<INPUT id=\"" + id + "_c\" style=\"WIDTH: 100px; HEIGHT: 20px\" type=\"checkbox\" onclick=\"" + id + "_c_click()\">";
            }
            else
            {
                html += "<DIV style=\"WIDTH: 100px;HEIGHT: 20px\"></DIV>";
            }
            html += "</td>";
            html += "</tr>";
            return html;
        }

        /// <summary>
        /// Returns true at the first parameter whose UseCritic is exactly "true"; an empty list
        /// returns false and so gets the three-column layout.
        /// </summary>
        private bool IsUseCritic(ArrayList paramList)
        {
            foreach (Parameter param in paramList)
            {
                if (param.UseCritic == "true")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the markup for the reference edit ActiveX control with the given id and RefType;
        /// every other parameter value is fixed. The same object markup is rebuilt in page script
        /// by FillContent, FillContent1, FillContent2 and RefControl, so a change to the control's
        /// parameters has to be repeated in all five places.
        /// </summary>
        private string dealRef(string editID, string editType)
        {
            string html = "";
            html = html + "<object classid=\"clsid:4FBF0EE6-29A7-4186-BFCA-A30B2C7C75FD\" id=\"" + editID + "\" width=\"" + 200 + "\" height=\"" + 20 + "\" style=\"FONT-SIZE: 9pt; COLOR: #000000; FONT-FAMILY: 宋体\">";
            html += "<param name=\"_ExtentX\" value=\"7408\">";
            html += "<param name=\"_ExtentY\" value=\"503\">";
            html += "<param name=\"Alignment\" value=\"0\">";
            html += "<param name=\"Appearance\" value=\"1\">";
            html += "<param name=\"BackColor\" value=\"16777215\">";
            html += "<param name=\"BadStr\" value=\"&lt;&gt;'&quot;|&amp;,\">";
            html += "<param name=\"BadStrEx\" value>";
            html += "<param name=\"BadStrException\" value\">";
            html += "<param name=\"BorderStyle\" value=\"0\">";
            html += "<param name=\"BottomLine\" value=\"0\">";
            html += "<param name=\"DateFormatStr\" value=\"YYYY-MM-DD\">";
            html += "<param name=\"Enabled\" value=\"1\">";
            html += "<param name=\"EstopPaste\" value=\"0\">";
            html += "<param name=\"ForeColor\" value=\"0\">";
            html += "<param name=\"Locked\" value=\"0\">";
            html += "<param name=\"MaxLength\" value=\"0\">";
            html += "<param name=\"MaxLengthInBytes\" value=\"0\">";
            html += "<param name=\"MultiLine\" value=\"0\">";
            html += "<param name=\"NumPoint\" value=\"0\">";
            html += "<param name=\"OkCancel\" value=\"0\">";
            html += "<param name=\"PasswordChar\" value=\"0\">";
            html += "<param name=\"Reserved\" value=\"0\">";
            html += "<param name=\"ScrollBars\" value=\"0\">";
            html += "<param name=\"SelLength\" value=\"0\">";
            html += "<param name=\"SelStart\" value=\"0\">";
            html += "<param name=\"SelText\" value>";
            html += "<param name=\"DisplayText\" value>";
            html += "<param name=\"UTooltipText\" value>";
            // RefType is the only parameter that varies between controls built here.
            html = html + "<param name=\"RefType\" value=\"" + editType + "\">";
            html += "<param name=\"Text\" value>";
            html += "<param name=\"Valid\" value=\"1\">";
            html += "<param name=\"AutoHideCmd\" value=\"0\">";
            html += "<param name=\"AutoDisplayText\" value=\"1\">";
            html += "</object>";
            return html;
        }

        /// <summary>
        /// Disposes the designer container when present, then the form; the browser itself is
        /// disposed earlier, in the FormClosed handler.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the browser inside a panel at the origin and subscribes the Load handler, which
        /// builds the page, and the FormClosed handler, which restores the registry value. The
        /// panel is the form's only control.
        /// </summary>
        private void InitializeComponent()
        {
            axWebBrowser1 = new WebBrowser();
            CTable = new Panel();
            CTable.SuspendLayout();
            this.SuspendLayout();
            axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            axWebBrowser1.Name = "axWebBrowser1";
            axWebBrowser1.Size = new System.Drawing.Size(525, 453);
            axWebBrowser1.TabIndex = 0;
            CTable.BackColor = System.Drawing.SystemColors.Window;
            CTable.Controls.Add(axWebBrowser1);
            CTable.Location = new System.Drawing.Point(0, 0);
            CTable.Name = "CTable";
            CTable.Size = new System.Drawing.Size(516, 453);
            CTable.TabIndex = 1;
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(516, 437);
            this.Controls.Add(CTable);
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "FunctionWizard3";
            SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "函数参照";
            FormClosed += new FormClosedEventHandler(FunctionWizard3_FormClosed);
            Load += new EventHandler(FunctionWizard3_Load);
            CTable.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Emits the page globals. obj_bg and the three Refid strings are filled by FillContent and
        /// read by the scripts from GenerateCommonCritic and GenerateFilter. pArray lists every
        /// parameter's edit control id in Order sequence; window_onload, backto2, preview, gengxin
        /// and ShowAll all walk it.
        /// </summary>
        private string PreProcess(ArrayList paramList)
        {
            int count = paramList.Count;
            string script = "var obj_bg = new Object();";
            script += "var Refid_k1b_bg = \"\";";
            script += "var Refid_k2b_bg = \"\";";
            script += "var Refid_k3b_bg = \"\";";
            script += "var pArray = new Array();";
            // Uses the same ordering loop as GenerateTable, so pArray[i] is the control in visible
            // row i and the index-8 cut in window_onload and ShowAll hides the right rows.
            for (int order = 0; order < count; order++)
            {
                foreach (Parameter param in paramList)
                {
                    if (Convert.ToInt32(param.Order) == order + 1)
                    {
                        // The id uses dealID, matching tableBody. Script later recovers the code
                        // by cutting at the first underscore, so a parameter code that contains
                        // "_" would yield the wrong prefix there.
                        script = script + "pArray.push(\"" + dealID(param.ParamCode.ToLower()) + "_RefEdit\");";
                        break;
                    }
                }
            }
            return script;
        }

        /// <summary>
        /// Emits backto2, run by the confirm button. It first checks every id listed in
        /// mustNotNull, then builds the same argument string as preview and hands it to
        /// MainForm.Confirm.
        /// </summary>
        private string GenConfirm()
        {
            string script = "<script language=javascript>function backto2(){";
            script += "var flag = false;";
            script += "var notNull = document.getElementById(\"mustNotNull\").value;var notnullArray = new Array();";
            // mustNotNull ends with "?", so splitting always leaves a trailing empty item; a
            // length of 1 means nothing is required, and the loop bound length-1 skips the empty
            // item. "a_RefEdit?b_RefEdit?" splits into three items and checks two.
            script += "notnullArray = notNull.split(\"?\");if(notnullArray.length == 1){flag = true;}var emptyIndex=0;";
            // Both DisplayText, for reference controls, and value, for inputs and selects, are
            // tested; an empty result from either marks the field as missing and breaks out with
            // its index. flag ends true only when every listed control passes.
            script += "for(var len=0; len<notnullArray.length-1; len++){if(document.getElementById(notnullArray[len]).DisplayText == \"\"){flag = false;emptyIndex=len;break;}";
            script += "if(document.getElementById(notnullArray[len]).value == \"\"){flag = false;emptyIndex=len;break;}flag = true;}";
            // On failure the message asks for the required fields, which window_onload coloured
            // blue, and focus moves to the control that failed.
            script += "if(!flag){MsgAlert(\"请将必填项(蓝色字体）填写完整！\");document.getElementById(notnullArray[len]).focus();}";
            script += "else{";
            script += "var pcount = pArray.length;";
            script += "var result = \"\";";
            script += "for(var i=0; i<pcount; i++){";
            // A reference control is recognised by having a DisplayText attribute, and its value
            // is read from Text; any other control is read from value. pcode is the id up to the
            // first underscore, used to find the row's _c checkbox and edit control.
            script += "var ifref = document.getElementById(pArray[i]).getAttribute(\"DisplayText\");var pcode =pArray[i].substring(0,pArray[i].indexOf(\"_\"));";
            script += "if( ifref== null){var va = document.getElementById(pArray[i]).value;}";
            script += "else{var va = document.getElementById(pArray[i]).Text;}";
            // Quoting rules, first match wins: the literal "Organ" is quoted; a value whose critic
            // box is ticked, whose control is disabled, locked (Enabled "0") or read-only, an
            // empty value, and the values 月, 季 and 全年 are added bare; everything else is wrapped
            // in double quotes. Values "001", a ticked critic value x and 月 give "001",x,月, with
            // 001 in quotes.
            script += "if(va == \"Organ\"){result += \"\\\"\"+va+\"\\\",\";}";
            script += "else if(document.getElementById(pcode+\"_c\") != null && document.getElementById(pcode+\"_c\").checked == true){result += va+\",\";}";
            script += "else if(document.getElementById(pcode+\"_RefEdit\").disabled == true || document.getElementById(pcode+\"_RefEdit\").Enabled == \"0\" || document.getElementById(pcode+\"_RefEdit\").readOnly == true){result += va+\",\";}";
            script += "else if(va == \"\"){result += va+\",\";}";
            script += "else if (va ==\"月\" || va==\"季\" || va==\"全年\")\r\n\t\t\t{\r\n\t\t\t\tresult += va+\",\";\r\n\t\t\t}";
            script += "else{result += \"\\\"\"+va+\"\\\",\";}";
            script += "}";
            // Controls added by AddRows are listed in newrowid and appended bare after all pArray
            // values, whatever their content.
            script += "var strfsz = document.getElementById(\"newrowid\").value;\r\nvar fszArray = new Array();\r\nfszArray = strfsz.split(\"?\");\r\n\r\nfor(var i=0; i<fszArray.length-1;i++)\r\n{\r\n\r\n\tvar pcode = fszArray[i];\r\n\tvar ifref = document.getElementById(pcode).getAttribute(\"DisplayText\");\r\n\tif(ifref == null)\r\n\t{\r\n\t    var va = document.getElementById(pcode).value;\r\n\t}\r\n\telse\r\n\t{\r\n\t    var va = document.getElementById(pcode).Text;\r\n\t}\r\n\r\n\tresult += va+\",\";\r\n}";
            // Drops the trailing comma; with no values at all, substring(0,-1) yields an empty
            // string.
            script += "result = result.substring(0,result.length-1);";
            // Confirm stores the string in funcresult and closes the form.
            script += "document.MainForm.Confirm(result);";
            script += "}";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits gengxin, run by the refresh button. It clears every reference control's
        /// DisplayText and Text, resets every other control to its first option, then reruns
        /// window_onload to reapply defaults, prefilled account values and the enabling rules.
        /// </summary>
        private string GenRefresh()
        {
            string script = "<script language=javascript>function gengxin(){";
            script += "var pcount = pArray.length;";
            script += "var result = \"\";";
            script += "for(var i=0; i<pcount; i++){";
            script += "var ifref = document.getElementById(pArray[i]).getAttribute(\"DisplayText\");";
            script += "if( ifref!= null){";
            script += "document.getElementById(pArray[i]).DisplayText =\"\";";
            script += "document.getElementById(pArray[i]).Text =\"\";}";
            script += "else{document.getElementById(pArray[i]).selectedIndex = 0;";
            script += "}";
            script += "}";
            // window_onload re-binds handlers and appends to the hidden state inputs again.
            script += "window_onload();";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits tuichu, the cancel button's function; Cancel closes the form without setting
        /// funcresult.
        /// </summary>
        private string GenClose()
        {
            string script = "<script language=javascript>function tuichu(){";
            script += "document.MainForm.Cancel();";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits help, which asks the host to open the help file through HelpCHM.
        /// </summary>
        private string GenHelp()
        {
            string script = "<script language=javascript>function help(){";
            script += "document.MainForm.HelpCHM();";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits preview, which assembles the argument string with exactly the quoting rules of
        /// backto2 but skips the required-field check and shows the result in the result div
        /// instead of confirming. The two generated loops must be changed together to stay in step.
        /// </summary>
        private string GenPreview()
        {
            string script = "<script language=javascript>function preview(){";
            script += "var pcount = pArray.length;";
            script += "var result = \"\";";
            script += "for(var i=0; i<pcount; i++){";
            script += "var ifref = document.getElementById(pArray[i]).getAttribute(\"DisplayText\");var pcode =pArray[i].substring(0,pArray[i].indexOf(\"_\"));";
            script += "if( ifref== null){var va = document.getElementById(pArray[i]).value;}";
            script += "else{var va = document.getElementById(pArray[i]).Text;}";
            script += "if(va == \"Organ\"){result += \"\\\"\"+va+\"\\\",\";}";
            script += "else if(document.getElementById(pcode+\"_c\") != null && document.getElementById(pcode+\"_c\").checked == true){result += va+\",\";}";
            script += "else if(document.getElementById(pcode+\"_RefEdit\").disabled == true || document.getElementById(pcode+\"_RefEdit\").Enabled == \"0\" || document.getElementById(pcode+\"_RefEdit\").readOnly == true){result += va+\",\";}";
            script += "else if(va == \"\"){result += va+\",\";}";
            script += "else if (va ==\"月\" || va==\"季\" || va==\"全年\")\r\n\t\t\t{\r\n\t\t\t\tresult += va+\",\";\r\n\t\t\t}";
            script += "else{result += \"\\\"\"+va+\"\\\",\";}";
            script += "}";
            script += "var strfsz = document.getElementById(\"newrowid\").value;\r\nvar fszArray = new Array();\r\nfszArray = strfsz.split(\"?\");\r\n\r\nfor(var i=0; i<fszArray.length-1;i++)\r\n{\r\n\r\n\tvar pcode = fszArray[i];\r\n\tvar ifref = document.getElementById(pcode).getAttribute(\"DisplayText\");\r\n\tif(ifref == null)\r\n\t{\r\n\t    var va = document.getElementById(pcode).value;\r\n\t}\r\n\telse\r\n\t{\r\n\t    var va = document.getElementById(pcode).Text;\r\n\t}\r\n\r\n\tresult += va+\",\";\r\n}";
            script += "result = result.substring(0,result.length-1);";
            script += "document.getElementById(\"result\").innerHTML = result;";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits window_onload, the page's initialiser, as one long function of per-parameter
        /// statements decided here in C#. For each parameter in Order sequence it colours required
        /// labels and registers them, swaps in read-only inputs or SELECT lists, prefills account
        /// values, initialises reference controls and binds event handlers according to the
        /// connection keywords; finally it hides the rows after the eighth. It runs at load and
        /// again from gengxin.
        /// </summary>
        private string GenWinLoad(ArrayList paramList)
        {
            string script = "";
            script += "<script language=\"javascript\">";
            script += "function window_onload(){";
            // Only the first editable parameter in Order sequence gets the initial focus.
            bool focusSet = false;
            for (int order = 0; order < paramList.Count; order++)
            {
                int index = 0;
                // Finds the parameter whose Order equals the string form of order+1. It is a text
                // comparison with no bound, so Orders must be exactly "1" to "n": a gap or a value
                // such as "01" runs index past the list and throws ArgumentOutOfRangeException.
                while (((Parameter)paramList[index]).Order != (order + 1).ToString())
                {
                    index++;
                }
                Parameter param = (Parameter)paramList[index];
                // Every dot is stripped here with Replace, whereas tableBody used dealID; both
                // give the same prefix for codes with at most four dots.
                string pcode = param.ParamCode.ToLower().Replace(".", "");
                string name = param.ParamName;
                string des = param.ParamDes;

                // Optional "false" means required: both labels turn #0066ff and the control id is
                // appended to mustNotNull for backto2. Any other value, including a missing one,
                // counts as optional.
                if (param.Optional == "false")
                {
                    script += "document.getElementById(\"" + pcode + "_id1\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>" + name + "</font>\";";
                    script += "document.getElementById(\"" + pcode + "_id2\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>" + des + "</font>\";";
                    script += "document.getElementById(\"mustNotNull\").value += \"" + pcode + "_RefEdit?\";";
                }
                else
                {
                    script += "document.getElementById(\"" + pcode + "_id1\").innerHTML = \"<font color='#000000' font-size:9pt font-family:宋体>" + name + "</font>\";";
                    script += "document.getElementById(\"" + pcode + "_id2\").innerHTML = \"<font color='#000000' font-size:9pt font-family:宋体>" + des + "</font>\";";
                }

                // Edit "false" replaces the control with a read-only input whose value is the
                // parameter's own name, so backto2 passes that name unquoted, since read-only
                // controls are added bare. isRefid gets "0?" here and "1?" in the editable branch.
                string edit = param.Edit;
                if (edit == "false")
                {
                    script += "document.getElementById(\"isRefid\").value += \"0?\";";
                    // A non-editable parameter named 期间 is relabelled 周期 in both label cells and
                    // shows 周期 as its value, which is then what backto2 sends.
                    if (name != "期间")
                    {
                        script += "document.getElementById(\"" + pcode + "_id3\").innerHTML = \"<input style='WIDTH: 200px;font-size:9pt;font-family:宋体;color:#000000;'id='" + pcode + "_RefEdit' readOnly  value='" + name + "'>\";";
                    }
                    else
                    {
                        script += "document.getElementById(\"" + pcode + "_id1\").innerHTML = \"<font color='#000000' font-size:9pt font-family:宋体>周期</font>\";";
                        script += "document.getElementById(\"" + pcode + "_id2\").innerHTML = \"<font color='#000000' font-size:9pt font-family:宋体>周期</font>\";";
                        script += "document.getElementById(\"" + pcode + "_id3\").innerHTML = \"<input style='WIDTH: 200px;font-size:9pt;font-family:宋体;color:#000000;'id='" + pcode + "_RefEdit' readOnly  value='周期'>\";";
                    }
                }
                else
                {
                    // Any Edit value other than "false" counts as editable here, though
                    // InitRefEdit below runs only when Edit is exactly "true".
                    script += "document.getElementById(\"isRefid\").value += \"1?\";";
                    if (!focusSet)
                    {
                        script += "document.getElementById(\"" + pcode + "_RefEdit\").focus();";
                        focusSet = true;
                    }
                    // The parameters named 账套号 and 账套年度 are prefilled with the login's account id
                    // and year, both as visible DisplayText and as Text, the property backto2
                    // reads.
                    if (name == "账套号")
                    {
                        script += "document.getElementById(\"" + pcode + "_RefEdit\").DisplayText = \"" + accountNumber + "\";";
                        script += "document.getElementById(\"" + pcode + "_RefEdit\").Text = \"" + accountNumber + "\";";
                    }
                    if (name == "账套年度")
                    {
                        script += "document.getElementById(\"" + pcode + "_RefEdit\").DisplayText = \"" + accountYear + "\";";
                        script += "document.getElementById(\"" + pcode + "_RefEdit\").Text = \"" + accountYear + "\";";
                    }
                }

                // A parameter with fixed options gets a SELECT whose first option is blank.
                // Because a SELECT is not a reference control, the last isRefid entry written
                // above is rewritten: the last two characters ("0?" or "1?") are cut and "0?" is
                // appended.
                if (param.HasOption == "true")
                {
                    script += "var forkeytype = document.getElementById(\"isRefid\").value;";
                    script += "forkeytype = forkeytype.substring(0,forkeytype.length-2);";
                    script += "forkeytype = forkeytype+\"0?\";";
                    script += "document.getElementById(\"isRefid\").value = forkeytype;";
                    script += "document.getElementById(\"" + pcode + "_id3\").innerHTML = \"<SELECT style='WIDTH: 200px;font-size:9pt;font-family:宋体;color:#000000;' id='" + pcode + "_RefEdit'><option></option></SELECT>\";";
                    // A default applies only together with the critic checkbox: PDefault must not
                    // be the string "null" and UseCritic must be "true". The default then becomes
                    // option 1 and the box starts ticked; IsUseCritic guarantees the critic
                    // layout, and so the _c checkbox, in that case.
                    bool useDefault = param.PDefault != "null" && param.UseCritic == "true";
                    if (useDefault)
                    {
                        script += "document.getElementById(\"" + pcode + "_RefEdit\").options.add(new Option(\"" + param.PDefault + "\",\"" + param.PDefault + "\"));\t";
                        script += "document.getElementById(\"" + pcode + "_c\").checked = true;";
                    }
                    ArrayList options = param.Children.ChOption;
                    // Options are added in Optionorder sequence with the same unbounded text
                    // search as above, so the Optionorder values must be exactly "1" to "n".
                    for (int optionOrder = 0; optionOrder < options.Count; optionOrder++)
                    {
                        int optionIndex = 0;
                        while (((ChildOptions)options[optionIndex]).Optionorder != (optionOrder + 1).ToString())
                        {
                            optionIndex++;
                        }
                        string optionValue = ((ChildOptions)options[optionIndex]).Optionvalue;
                        // Option text and value: "y" shows 是 with value "shi"; "n" shows 否 with
                        // value "n"; a value containing 金额 keeps its text, but its value drops 金额,
                        // so "X金额" gets value "X" and bare "金额" gets "14"; anything else uses
                        // itself for both.
                        if (optionValue == "y")
                        {
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").options.add(new Option(\"是\",\"shi\"));\t";
                        }
                        else if (optionValue == "n")
                        {
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").options.add(new Option(\"否\",\"" + optionValue + "\"));\t";
                        }
                        else if (optionValue.IndexOf("金额") != -1)
                        {
                            string amountValue = optionValue.Replace("金额", "");
                            if (amountValue == "")
                            {
                                script += "document.getElementById(\"" + pcode + "_RefEdit\").options.add(new Option(\"" + optionValue + "\",\"14\"));\t";
                            }
                            else
                            {
                                script += "document.getElementById(\"" + pcode + "_RefEdit\").options.add(new Option(\"" + optionValue + "\",\"" + amountValue + "\"));\t";
                            }
                        }
                        else
                        {
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").options.add(new Option(\"" + optionValue + "\",\"" + optionValue + "\"));\t";
                        }
                    }
                    // With a default, option 1 is selected and _c_click runs, which with the box
                    // ticked keeps option 1 and disables the list; otherwise the blank option 0 is
                    // selected.
                    if (useDefault)
                    {
                        script += "document.getElementById(\"" + pcode + "_RefEdit\").selectedIndex = 1;";
                        script += pcode + "_c_click();";
                    }
                    else
                    {
                        script += "document.getElementById(\"" + pcode + "_RefEdit\").selectedIndex = 0;";
                    }
                }

                // Repeatable parameters only get AddButton bound to row click and control focus;
                // the reference initialisation and connection handlers below are skipped, as
                // GenWinScript also skips their helper functions.
                if (param.Repeatable == "true")
                {
                    script += "document.getElementById(\"" + pcode + "_id\").onclick = AddButton;";
                    script += "document.getElementById(\"" + pcode + "_RefEdit\").onfocus = AddButton;";
                }
                else
                {
                    string refId = param.Reftype.RefID;
                    // A reference control is initialised only when the parameter has a RefID and
                    // Edit is exactly "true"; the SQL argument is empty, so any filter comes from
                    // the BeforeBrowseWeb handlers.
                    if (refId != "" && edit == "true")
                    {
                        script += "InitRefEdit(\"" + pcode + "_RefEdit\",\"" + refId + "\",\"\");";
                    }

                    // m1ParentDone lets only the first m1parenthandler entry act and, once set,
                    // also blocks later multiparenthandler entries; multiExcludeDone does the same
                    // for mexcludehandler.
                    bool m1ParentDone = false;
                    bool multiExcludeDone = false;
                    // Upstream connections decide how this control reacts to the parameter it
                    // depends on. Event properties are plain assignments, so when several handlers
                    // set onblur or onchange on the same element, only the last assignment stays.
                    foreach (ChildConns conn in param.Children.ChConn)
                    {
                        string handler = conn.ConnTypeHandler;
                        // The FSZ keys are typed into an upstream control; clicking this row or
                        // focusing its control runs <code>_dealFSZ from GenerateFSZ, which
                        // rebuilds rows from those keys.
                        if (handler == "fszhandler")
                        {
                            script += "document.getElementById(\"" + pcode + "_id\").onclick=" + pcode + "_dealFSZ;";
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").onfocus=" + pcode + "_dealFSZ;";
                        }
                        else if (handler == "usablehandler")
                        {
                            string upCode = conn.UpParam.Replace(".", "").ToLower();
                            script += "document.getElementById(\"" + upCode + "_RefEdit\").onblur =" + upCode + "_dealusable;";
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").disabled=true;";
                        }
                        else if (handler == "simpleparenthandler")
                        {
                            if (refId == "")
                            {
                                script += "var forkeytype = document.getElementById(\"isRefid\").value;";
                                script += "forkeytype = forkeytype.substring(0,forkeytype.length-2);";
                                script += "forkeytype = forkeytype+\"0?\";";
                                script += "document.getElementById(\"isRefid\").value = forkeytype;";
                            }
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").Enabled = \"0\";";
                            string upParam = conn.UpParam;
                            string upRef = upParam.Replace(".", "").ToLower() + "_RefEdit";
                            script += "document.getElementById(\"" + upRef + "\").onchange=" + upParam.Replace(".", "").ToLower() + "_dealSimparent;";
                            if (param.UseCritic == "true")
                            {
                                script += "document.getElementById(\"" + pcode + "_c\").disabled = true;";
                                script += "document.getElementById(\"" + pcode + "_RefEdit\").onchange=" + pcode + "_dealsimchange;";
                            }
                        }
                        else if (handler == "multiparenthandler" && !m1ParentDone)
                        {
                            if (refId == "")
                            {
                                script += "var forkeytype = document.getElementById(\"isRefid\").value;";
                                script += "forkeytype = forkeytype.substring(0,forkeytype.length-2);";
                                script += "forkeytype = forkeytype+\"0?\";";
                                script += "document.getElementById(\"isRefid\").value = forkeytype;";
                            }
                            if (param.UseCritic == "true")
                            {
                                script += "document.getElementById(\"" + pcode + "_c\").disabled = true;";
                            }
                        }
                        else if (handler == "m1parenthandler" && !m1ParentDone)
                        {
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").Enabled = \"0\";";
                            m1ParentDone = true;
                        }
                        else if (handler == "excludehandler")
                        {
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").onblur=" + pcode + "_dealexclude;";
                        }
                        else if (handler == "mexcludehandler" && !multiExcludeDone)
                        {
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").onblur=" + pcode + "_dealmexclude;";
                            multiExcludeDone = true;
                        }
                        else if (handler == "inusablehandler")
                        {
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").selectedIndex = 0;";
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").disabled = true;";
                        }
                    }

                    // Downstream connections describe parameters that depend on this one. The loop
                    // stops at the first multiparenthandler or m1parenthandler entry, so entries
                    // listed after it are ignored; GenWinScript stops at the same point.
                    bool multiExcludeDownDone = false;
                    foreach (ChildConnsDown down in param.Children.ChConnDown)
                    {
                        string handler = down.ConnTypeHandler;
                        if (handler == "multiparenthandler" || handler == "m1parenthandler")
                        {
                            break;
                        }
                        // A control with options and a critic box that feeds a simple-parent child
                        // is explicitly enabled here.
                        if (handler == "simpleparenthandler" && param.HasOption == "true" && param.UseCritic == "true")
                        {
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").disabled = false;";
                        }
                        else if (handler == "excludehandler")
                        {
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").onblur=" + pcode + "_dealexclude;";
                        }
                        else if (handler == "mexcludehandler" && !multiExcludeDownDone)
                        {
                            multiExcludeDownDone = true;
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").onblur=" + pcode + "_dealmexclude;";
                        }
                        else if (handler == "fszhandler")
                        {
                            string downCode = down.Downstream.Replace(".", "").ToLower();
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").onblur=" + downCode + "_dealFSZUp;";
                        }
                        else if (handler == "fszhandler_1")
                        {
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").onblur=" + pcode + "_dealfsz1;";
                        }
                        else if (handler == "fszhandler_3")
                        {
                            script += "document.getElementById(\"" + pcode + "_RefEdit\").onblur=" + pcode + "_dealfsz3;";
                        }
                    }
                }
            }
            // Rows after the eighth entry of pArray are hidden and the button is reset to 更多; with
            // eight or fewer parameters the button is disabled. With ten parameters, rows 9 and 10
            // start hidden.
            script += "var pcount = pArray.length;";
            script += "if(pcount <=8){document.getElementById(\"showall\").disabled = true;}";
            script += "for(var i=8;i<pcount;i++){";
            script += "var pcode =pArray[i].substring(0,pArray[i].indexOf(\"_\"));";
            script += "document.getElementById(pcode+\"_id\").style.display =\"none\";";
            script += "}";
            script += "document.getElementById(\"showall\").value=\"更多\";}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Emits the per-parameter helper functions that window_onload binds, keyed by the same
        /// handler keywords, and collects parameters for the group scripts. It walks paramList in
        /// list order, since only definitions are produced here. After the loop it adds the
        /// multi-parent and multi-exclude group functions when both sides of a group were found.
        /// </summary>
        private string GenWinScript(ArrayList paramList)
        {
            // Group membership gathered while walking: multi-parent and m1-parent uppers (found
            // through downstream entries) and children (through upstream entries), each child's
            // memo keyed by its code, and the two sides of a multi-exclude group.
            ArrayList multiParentUp = new ArrayList();
            ArrayList multiParentDown = new ArrayList();
            Hashtable connectionInfo = new Hashtable();
            ArrayList m1ParentUp = new ArrayList();
            ArrayList m1ParentDown = new ArrayList();
            ArrayList excludeUp = new ArrayList();
            ArrayList excludeDown = new ArrayList();
            string script = "";
            for (int j = 0; j < paramList.Count; j++)
            {
                Parameter param = (Parameter)paramList[j];
                string pcode = param.ParamCode.ToLower().Replace(".", "");
                // Exactly one _c_click is emitted for each critic parameter: the default version
                // when PDefault is anything but the string "null", the common version otherwise.
                if (param.PDefault != "null" && param.UseCritic == "true")
                {
                    script += GenerateCritic(pcode, param.PDefault);
                }
                if (param.PDefault == "null" && param.UseCritic == "true")
                {
                    script += GenerateCommonCritic(pcode);
                }
                // Repeatable parameters get no connection scripts, mirroring window_onload.
                if (param.Repeatable == "true")
                {
                    continue;
                }
                string refId = param.Reftype.RefID;
                string sXml = param.Reftype.SXml;
                // A filter on the reference itself needs both a RefID and non-empty SXml; the SXml
                // is parsed by GetFilterInfo.
                if (refId != "" && sXml != "")
                {
                    script += GenerateInitFilter(pcode, sXml);
                }

                bool parentDone = false;
                bool multiExcludeDone = false;
                foreach (ChildConns conn in param.Children.ChConn)
                {
                    string handler = conn.ConnTypeHandler;
                    // Two functions per FSZ child: <code>_dealFSZ for row click or focus and
                    // <code>_dealFSZUp for the upstream's blur.
                    if (handler == "fszhandler")
                    {
                        script += GenerateFSZ(pcode, conn);
                        script += GenerateFSZ4Up(pcode, conn);
                    }
                    else if (handler == "filterhandler")
                    {
                        script += GenerateFilter(pcode, conn);
                    }
                    else if (handler == "usablehandler")
                    {
                        string upCode = conn.UpParam.Replace(".", "").ToLower();
                        script += GenerateUsable(pcode, upCode);
                    }
                    else if (handler == "simpleparenthandler")
                    {
                        // The change handler for the child's own list is emitted only when it has
                        // a critic box, matching the binding in window_onload.
                        if (param.UseCritic == "true")
                        {
                            script += GenerateSimChange(pcode);
                        }
                        script += GenerateSimpleParent(pcode, conn);
                    }
                    else if (handler == "multiparenthandler" && !parentDone)
                    {
                        multiParentDown.Add(pcode);
                        connectionInfo.Add(pcode, conn.Parammemo);
                        parentDone = true;
                    }
                    else if (handler == "m1parenthandler" && !parentDone)
                    {
                        m1ParentDown.Add(pcode);
                        connectionInfo.Add(pcode, conn.Parammemo);
                        parentDone = true;
                    }
                    else if (handler == "excludehandler")
                    {
                        string upCode = conn.UpParam.Replace(".", "").ToLower();
                        script += GenerateExclude(pcode, upCode);
                    }
                    else if (handler == "mexcludehandler" && !multiExcludeDone)
                    {
                        excludeDown.Add(pcode);
                        multiExcludeDone = true;
                    }
                }

                bool multiExcludeDownDone = false;
                // A parameter that a multi- or m1-parent child depends on gets an AfterBrowse
                // handler that runs the group function, and joins the upper side; the loop stops
                // there, as in window_onload.
                foreach (ChildConnsDown down in param.Children.ChConnDown)
                {
                    string handler = down.ConnTypeHandler;
                    if (handler == "multiparenthandler")
                    {
                        script += GenerateAfterBrowse(pcode);
                        multiParentUp.Add(pcode);
                        break;
                    }
                    if (handler == "m1parenthandler")
                    {
                        script += GenerateAfterBrowse1(pcode);
                        m1ParentUp.Add(pcode);
                        break;
                    }
                    // Pairwise exclusion is also emitted from the downstream side, under this
                    // parameter's code and against the dependent.
                    if (handler == "excludehandler")
                    {
                        string downCode = down.Downstream.Replace(".", "").ToLower();
                        script += GenerateExclude(pcode, downCode);
                    }
                    else if (handler == "mexcludehandler" && !multiExcludeDownDone)
                    {
                        multiExcludeDownDone = true;
                        excludeUp.Add(pcode);
                    }
                    else if (handler == "fszhandler_1")
                    {
                        script += GenerateFszHandler1(pcode);
                    }
                    else if (handler == "fszhandler_3")
                    {
                        script += GenerateFszHandler3(pcode);
                    }
                }
            }
            script += GenerateRefInit();
            // Multi-parent takes precedence over m1-parent when both groups exist; each group
            // needs at least one upper and one child before its function is emitted.
            if (multiParentUp.Count != 0 && multiParentDown.Count != 0)
            {
                script += GenerateMultiParent(multiParentUp, multiParentDown, connectionInfo);
            }
            else if (m1ParentUp.Count != 0 && m1ParentDown.Count != 0)
            {
                script += GenerateMultiParent1(m1ParentUp, m1ParentDown, connectionInfo);
            }
            // Group exclusion needs members on both sides; GenerateMExclude relies on non-empty
            // lists.
            if (excludeUp.Count != 0 && excludeDown.Count != 0)
            {
                script += GenerateMultiExclude(excludeUp, excludeDown);
            }
            return script;
        }

        /// <summary>
        /// Makes every member of each side exclusive with the whole other side: each upper gets a
        /// check against all lowers, and each lower a check against all uppers. Uppers [a] and
        /// lowers [b,c] give a_dealmexclude checking b and c, and b_dealmexclude and c_dealmexclude
        /// each checking a.
        /// </summary>
        private string GenerateMultiExclude(ArrayList upExcluded, ArrayList downExcluded)
        {
            string script = "";
            foreach (string pcode in upExcluded)
            {
                script += GenerateMExclude(pcode, downExcluded);
            }
            foreach (string pcode in downExcluded)
            {
                script += GenerateMExclude(pcode, upExcluded);
            }
            return script;
        }

        /// <summary>
        /// Emits &lt;code&gt;_dealmexclude, bound to the control's blur. When the control has a
        /// value and any control in the excluded list also has one, it shows a message naming this
        /// row's label and the excluded labels, then returns focus. The emitted if condition is
        /// built from the list's entries, so the list must not be empty; GenerateMultiExclude only
        /// passes non-empty lists.
        /// </summary>
        private string GenerateMExclude(string pcode, ArrayList excluded)
        {
            string script = "";
            script += "<script language=javascript>";
            script = script + "function " + pcode + "_dealmexclude(){";
            int count = excluded.Count;
            // Own value is read from Text for a reference control and from value otherwise, the
            // same test used throughout the page.
            script = script + "if(document.getElementById(\"" + pcode + "_RefEdit\").getAttribute(\"DisplayText\")!=null){";
            script = script + "var pval = document.getElementById(\"" + pcode + "_RefEdit\").Text;}";
            script += "else{";
            script = script + "var pval = document.getElementById(\"" + pcode + "_RefEdit\").value;}";
            script += "if(pval != \"\"){";
            script += "var paramarray = new Array();";
            // Each other value goes into p0, p1 and so on in list order, read the same way;
            // paramarray is filled too, but only the p variables are tested.
            for (int i = 0; i < count; i++)
            {
                string other = excluded[i].ToString();
                script = script + "if(document.getElementById(\"" + other + "_RefEdit\").getAttribute(\"DisplayText\")!=null){";
                script = script + "var p" + i.ToString() + " = document.getElementById(\"" + other + "_RefEdit\").Text;";
                script = script + "paramarray[" + i.ToString() + "] = p" + i.ToString() + ";}";
                script += "else{";
                script = script + "var p" + i.ToString() + " = document.getElementById(\"" + other + "_RefEdit\").value;";
                script = script + "paramarray[" + i.ToString() + "] = p" + i.ToString() + ";}";
            }
            script += "if(";
            // The conditions are joined with ||, so any non-empty other value triggers the
            // message.
            for (int i = 0; i < count; i++)
            {
                if (i != count - 1)
                {
                    script = script + "p" + i.ToString() + "!=\"\" ||";
                }
                else
                {
                    script = script + "p" + i.ToString() + "!=\"\"";
                }
            }
            script += "){";
            script += "var excldMessage = \"\";";
            for (int i = 0; i < count; i++)
            {
                if (i != count - 1)
                {
                    script = script + "excldMessage += document.getElementById(\"" + excluded[i].ToString() + "_id1\").innerText+\",\";";
                }
                else
                {
                    script = script + "excldMessage += document.getElementById(\"" + excluded[i].ToString() + "_id1\").innerText;";
                }
            }
            script = script + "var pcodeMessage =document.getElementById(\"" + pcode + "_id1\").innerText;";
            // Labels A against B and C produce the message [A]与[B,C]不能同时选择.
            script += "MsgAlert(\"[\"+pcodeMessage+\"]与\"+\"[\"+excldMessage+\"]\"+\"不能同时选择\");";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").focus();";
            script += "}";
            script += "}";
            script += "}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Emits &lt;code&gt;_dealexclude for a one-to-one exclusion: when this control and the
        /// other both have a value, both labels are shown in a message and focus returns to this
        /// control. For a reference control it reads its own Text and the other's value; otherwise
        /// its own value and the other's Text.
        /// </summary>
        private string GenerateExclude(string pcode, string otherpcode)
        {
            string script = "";
            script += "<script language=javascript>";
            script = script + "function " + pcode + "_dealexclude(){";
            script = script + "if(document.getElementById(\"" + pcode + "_RefEdit\").getAttribute(\"DisplayText\")!=null){";
            script = script + "var pval = document.getElementById(\"" + pcode + "_RefEdit\").Text;";
            script = script + "var uppval = document.getElementById(\"" + otherpcode + "_RefEdit\").value;}";
            script += "else{";
            script = script + "var pval = document.getElementById(\"" + pcode + "_RefEdit\").value;";
            script = script + "var uppval = document.getElementById(\"" + otherpcode + "_RefEdit\").Text;}";
            script = script + "var ptxt = document.getElementById(\"" + pcode + "_id1\").innerText;";
            script = script + "var upptxt = document.getElementById(\"" + otherpcode + "_id1\").innerText;";
            script += "if(pval != \"\" && uppval != \"\"){";
            script += "MsgAlert(ptxt+\" 与 \"+upptxt+\"不能同时选择\");";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").focus();}";
            script += "}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Emits &lt;code&gt;_c_click for a list with a default: ticking the box selects option 1,
        /// the default window_onload added, and disables the list; unticking selects the blank
        /// option 0 and enables it.
        /// </summary>
        private string GenerateCritic(string pcode, string pcdefault)
        {
            string script = "";
            script += "<script language=javascript>";
            script = script + "function " + pcode + "_c_click(){";
            script = script + "if(document.getElementById(\"" + pcode + "_c\").checked == true){";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").selectedIndex = 1;";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").disabled = true;}";
            script += "else{";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").selectedIndex = 0;";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").disabled = false;";
            script += "}";
            script += "}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Emits &lt;code&gt;_c_click for a critic parameter without a default. A list (no
        /// DisplayText) behaves as in GenerateCritic. A reference control, when ticked, takes the
        /// code and name FillContent saved in obj_bg for its slot and is locked; when unticked it
        /// is cleared and unlocked.
        /// </summary>
        private string GenerateCommonCritic(string pcode)
        {
            string script = "";
            // The slot is fixed at generation time from the code's last three characters; anything
            // other than k1b or k2b uses the k3b slot. A code shorter than three characters makes
            // Substring throw ArgumentOutOfRangeException.
            string suffix = pcode.Substring(pcode.Length - 3);
            script += "<script language=javascript>";
            script = script + "function " + pcode + "_c_click(){";
            script = script + "if(document.getElementById(\"" + pcode + "_RefEdit\").DisplayText == null){";
            script = script + "if(document.getElementById(\"" + pcode + "_c\").checked == true){";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").selectedIndex = 1;";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").disabled = true;}";
            script += "else{";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").selectedIndex = 0;";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").disabled = false;";
            script += "}";
            script += "}";
            script += "else{";
            script = script + "if(document.getElementById(\"" + pcode + "_c\").checked == true){";
            if (suffix == "k1b")
            {
                script = script + "document.getElementById(\"" + pcode + "_RefEdit\").Text = obj_bg.k1btext;";
                script = script + "document.getElementById(\"" + pcode + "_RefEdit\").DisplayText = obj_bg.k1bdtext;";
                script = script + "document.getElementById(\"" + pcode + "_RefEdit\").Enabled = \"0\";}";
            }
            else if (suffix == "k2b")
            {
                script = script + "document.getElementById(\"" + pcode + "_RefEdit\").Text = obj_bg.k2btext;";
                script = script + "document.getElementById(\"" + pcode + "_RefEdit\").DisplayText = obj_bg.k2bdtext;";
                script = script + "document.getElementById(\"" + pcode + "_RefEdit\").Enabled = \"0\";}";
            }
            else
            {
                script = script + "document.getElementById(\"" + pcode + "_RefEdit\").Text = obj_bg.k3btext;";
                script = script + "document.getElementById(\"" + pcode + "_RefEdit\").DisplayText = obj_bg.k3bdtext;";
                script = script + "document.getElementById(\"" + pcode + "_RefEdit\").Enabled = \"0\";}";
            }
            script += "else{";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").DisplayText = \"\";";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").Text = \"\";";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").Enabled = \"1\";";
            script += "}";
            script += "}";
            script += "}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Emits the VBScript InitRefEdit(control id, reference id, SQL) used throughout the page.
        /// It calls the control's init with document.OBJLogin and returns the string "true", which
        /// FillContent tests against "false". document.OBJLogin has to be attached before any call,
        /// which is why InitForm sets it before running window_onload.
        /// </summary>
        private string GenerateRefInit()
        {
            string script = "";
            script += "<script language=vbscript>\n";
            script += "\t<!--\n";
            script += "\tfunction InitRefEdit(refCtlID,refID,sSQL)\n";
            script += "\tcall document.getElementById(refCtlID).init(document.OBJLogin,cstr(refID) ,false,cstr(sSQL))\n";
            script += "\tInitRefEdit = \"true\"\n";
            script += "\tend function\n";
            script += "\t//-->\n";
            script += "\t</script>";
            return script;
        }

        /// <summary>
        /// Emits a VBScript handler for the control's BeforeBrowseWeb event, declared through the
        /// script element's event and for attributes, that forwards to
        /// &lt;code&gt;_RefEdit_BeforeBrowseWeb. That function fills the filter XML and SQL
        /// arguments from the parameter's SXml, so every browse of this control uses the same fixed
        /// condition.
        /// </summary>
        private string GenerateInitFilter(string pcode, string refXml)
        {
            Hashtable info = GetFilterInfo(refXml);
            string script = "";
            string paramName = info["paramName"].ToString();
            // A two-child SXml sets no paramValue key; the Hashtable then yields null and
            // Convert.ToString(null) gives "", so the condition is written with an empty
            // paramValue.
            string paramValue = Convert.ToString(info["paramValue"]);
            string fncaName = info["fncaName"].ToString();
            string refEdit = pcode + "_RefEdit";
            script = script + "<script language=\"vbscript\" event=\"BeforeBrowseWeb(sXMLFilterPara,sSQL,Cancel)\" for=\"" + refEdit + "\">\n";
            script = script + "call " + refEdit + "_BeforeBrowseWeb(sXMLFilterPara,sSQL,Cancel)\n";
            script += "\t</script>\n";
            script += "\t<script language=\"vbscript\">\n";
            script = script + "\tfunction " + refEdit + "_BeforeBrowseWeb(sXMLFilterPara,sSQL,Cancel)\n";
            script += "\tstrXMLFilter = \"<RefConditions>\"\n";
            // For name N and value V the filter becomes <RefConditions><Condition paramName='N'
            // paramValue='V'/></RefConditions>, with the values inserted as they are.
            script = script + "\tstrXMLFilter = strXMLFilter+\"<Condition paramName='" + paramName + "' paramValue='" + paramValue + "'/>\"\n ";
            script += "\tstrXMLFilter = strXMLFilter+\"</RefConditions>\"\n ";
            script += "\tsXMLFilterPara = strXMLFilter \n";
            // sSQL receives the last element of SXml, stored as fncaName.
            script = script + "\tsSQL = \"" + fncaName + "\"\n";
            script += "\tend function\n";
            script += "\t</script>";
            return script;
        }

        /// <summary>
        /// Emits &lt;upstream&gt;_dealusable for the upstream's blur: when the upstream has Text
        /// the dependent control is enabled, otherwise it is disabled and reset to option 0. The
        /// function is named after the upstream, which is the name window_onload binds.
        /// </summary>
        private string GenerateUsable(string pcode, string uppcode)
        {
            string script = "";
            script += "<script language=javascript>";
            script = script + "function " + uppcode + "_dealusable(){";
            script = script + "if(document.getElementById(\"" + uppcode + "_RefEdit\").Text != \"\"){";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").disabled = false;}";
            script += "else{";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").disabled = true;";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").selectedIndex = 0;";
            script += "}";
            script += "}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Emits &lt;code&gt;_dealFSZ, run on clicking the row or focusing its control. It reads
        /// the keys typed in the upstream control and, when they differ from the cached FSZ_keys,
        /// asks the host for the matching parameter list through GetFSZHandler and rebuilds the
        /// table's dynamic rows starting at this row.
        /// </summary>
        private string GenerateFSZ(string pcode, ChildConns aChildConn)
        {
            string script = "";
            string upParam = aChildConn.UpParam;
            string upRef = upParam.Replace(".", "").ToLower() + "_RefEdit";
            script += "<script language=\"javascript\">";
            script = script + "function " + pcode + "_dealFSZ(){";
            script = script + "var keys = document.getElementById(\"" + upRef + "\").DisplayText;";
            // Falls back to value when DisplayText is null, as for a plain input, or empty.
            script = script + "if (keys==null||keys==\"\") { keys=document.getElementById(\"" + upRef + "\").value;}";
            // Empty keys only show the key hint and refocus the upstream; the following test
            // excludes empty keys, so nothing is rebuilt.
            script += "if(keys == \"\"){";
            script += "MsgAlert(\"请先输入方式字！\\n客户:k  客户分类:k%  供应商:g  供应商分类:g%\\n产品:c  产品分类:c%  部门:b  人员:r  项目 :x\\n项目分类:x%  地区分类:d%  仓库:w  采购类型:p\\n销售类型:s  业务类型:y  结算方式:j  收发类型:l\\n \\n详见帮助\");";
            script = script + "document.getElementById(\"" + upRef + "\").focus();}";
            script += "var kk = document.getElementById(\"FSZ_keys\").value;";
            // The FSZ_keys cache keeps unchanged keys from calling the host again: after keys k
            // have built rows, revisiting this row with k still typed does nothing.
            script += "if(keys != document.getElementById(\"FSZ_keys\").value && keys != \"\"){";
            // upParam is passed with its dots, as the raw parameter code the service expects.
            script = script + "var paramlist = GetFSZHandler(\"" + upParam + "\", keys);";
            script += "if(paramlist != \"\"){";
            script = script + "var rowid = \"" + pcode + "_id\";";
            // Old dynamic rows are removed before new ones are added, and FSZ_keys is only updated
            // after a non-empty reply.
            script += "DelRows(\"paramList\");";
            script = script + "AddRows(\"paramList\",rowid,paramlist,\"" + bizScenario + "\");";
            script += "document.getElementById(\"FSZ_keys\").value = keys;}";
            // An empty reply shows the key hint again, clears the upstream's DisplayText and
            // refocuses it.
            script += "else{";
            script += "MsgAlert(\"没有您要找的方式字,或者您输入的方式字中有错误的！\\n客户:k  客户分类:k%  供应商:g  供应商分类:g%\\n产品:c  产品分类:c%  部门:b  人员:r  项目 :x\\n项目分类:x%  地区分类:d%  仓库:w  采购类型:p\\n销售类型:s  业务类型:y  结算方式:j  收发类型:l\\n 详见帮助\");";
            script = script + "document.getElementById(\"" + upRef + "\").DisplayText = \"\";";
            script = script + "document.getElementById(\"" + upRef + "\").focus();}}";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits &lt;code&gt;_dealfsz1 for the control's blur. One key letter picks what the
        /// dependent row, whose code is this one with cxfs replaced by bm (f1cxfs becomes f1bm),
        /// holds: b 部门, c 产品, k 客户, r 职员, each as a reference control set up by RefControlInit. Any
        /// other key gives a read-only input labelled 编码.
        /// </summary>
        private string GenerateFszHandler1(string pcode)
        {
            string script = "";
            // String.Replace changes every occurrence of cxfs, so the code should contain it once.
            string row = pcode.Replace("cxfs", "bm");
            script += "<script language=\"javascript\">";
            script = script + "function " + pcode + "_dealfsz1(){";
            script = script + "var keys = document.getElementById(\"" + pcode + "_RefEdit\").value;";
            script += "if(keys==\"b\")";
            // The HR choice is made in C#, so the emitted function contains only one variant: in
            // HR, b and r give read-only text instead of a reference control.
            if (bizScenario == "HR")
            {
                script = script + "{document.getElementById(\"" + row + "_id3\").innerHTML = \"<input style='WIDTH: 200px;font-size:9pt;font-family:宋体;color:#000000;'id='" + row + "_RefEdit' readOnly  value='部门'</input>\";";
            }
            else
            {
                script = script + "{document.getElementById(\"" + row + "_id3\").innerHTML = RefControl(\"" + row + "_RefEdit\");RefControlInit(\"" + row + "_RefEdit\",\"部门\");";
            }
            script = script + "document.getElementById(\"" + row + "_id1\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>部门</font>\";";
            script = script + "document.getElementById(\"" + row + "_id2\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>部门</font>\";";
            script += "}";
            script += "else if(keys==\"c\")";
            script = script + "{document.getElementById(\"" + row + "_id3\").innerHTML = RefControl(\"" + row + "_RefEdit\");RefControlInit(\"" + row + "_RefEdit\",\"产品\");";
            script = script + "document.getElementById(\"" + row + "_id1\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>产品</font>\";";
            script = script + "document.getElementById(\"" + row + "_id2\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>产品</font>\";";
            script += "}";
            script += "else if(keys==\"k\")";
            script = script + "{document.getElementById(\"" + row + "_id3\").innerHTML = RefControl(\"" + row + "_RefEdit\");RefControlInit(\"" + row + "_RefEdit\",\"客户\");";
            script = script + "document.getElementById(\"" + row + "_id1\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>客户</font>\";";
            script = script + "document.getElementById(\"" + row + "_id2\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>客户</font>\";";
            script += "}";
            script += "else if(keys==\"r\")";
            if (bizScenario == "HR")
            {
                script = script + "{document.getElementById(\"" + row + "_id3\").innerHTML = \"<input style='WIDTH: 200px;font-size:9pt;font-family:宋体;color:#000000;'id='" + row + "_RefEdit' readOnly  value='职员'</input>\";";
            }
            else
            {
                script = script + "{document.getElementById(\"" + row + "_id3\").innerHTML = RefControl(\"" + row + "_RefEdit\");RefControlInit(\"" + row + "_RefEdit\",\"职员\");";
            }
            script = script + "document.getElementById(\"" + row + "_id1\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>职员</font>\";";
            script = script + "document.getElementById(\"" + row + "_id2\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>职员</font>\";";
            script += "}";
            script += "else ";
            script = script + "{document.getElementById(\"" + row + "_id3\").innerHTML = \"<input type='text' style='WIDTH: 200px' readOnly id='" + row + "_RefEdit'>\";";
            script = script + "document.getElementById(\"" + row + "_id1\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>编码</font>\";";
            script = script + "document.getElementById(\"" + row + "_id2\").innerHTML = \"<font color='#0066ff' font-size:9pt font-family:宋体>编码</font>\";";
            script += "}";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits &lt;code&gt;_dealfsz3 for the control's blur. Up to three key letters, each b, c
        /// or k, choose the reference kind of three dependent rows (cxfs replaced by bm1, bm2 and
        /// bm3). "kb" makes row bm1 a 客户 reference, row bm2 a 部门 reference and row bm3 read-only
        /// text. Invalid letters or more than three characters show a message, clear the keys and
        /// make all three rows read-only; no keys makes them read-only with height 18.
        /// </summary>
        private string GenerateFszHandler3(string pcode)
        {
            string row1 = pcode.Replace("cxfs", "bm1");
            string row2 = pcode.Replace("cxfs", "bm2");
            string row3 = pcode.Replace("cxfs", "bm3");
            // The helper lambdas return script fragments. refControl starts with an opening brace
            // that the "}" appended after label closes, so refControl plus label form the body of
            // the preceding if or else.
            Func<string, string> readOnlyInput = id => "document.getElementById(\"" + id + "_id3\").innerHTML = \"<input type='text' style='WIDTH: 200px' readOnly id='" + id + "_RefEdit'>\";";
            Func<string, string> readOnlyInput18 = id => "document.getElementById(\"" + id + "_id3\").innerHTML = \"<input type='text' style='WIDTH: 200px;HEIGHT: 18px' readOnly id='" + id + "_RefEdit'>\";";
            Func<string, string, string> refControl = (id, kind) => "{document.getElementById(\"" + id + "_id3\").innerHTML = RefControl(\"" + id + "_RefEdit\");RefControlInit(\"" + id + "_RefEdit\",\"" + kind + "\");";
            Func<string, string, string> label = (id, kind) => "document.getElementById(\"" + id + "_id1\").innerText=\"" + kind + "\";document.getElementById(\"" + id + "_id2\").innerText=\"" + kind + "\";";
            // Clears both DisplayText and Text of the key control after invalid input, so backto2
            // does not send the rejected keys.
            string clearKeys = "document.getElementById(\"" + pcode + "_RefEdit\").DisplayText=\"\";document.getElementById(\"" + pcode + "_RefEdit\").Text=\"\";";

            string script = "";
            script += "<script language=\"javascript\">";
            script = script + "function " + pcode + "_dealfsz3(){";
            script = script + "var keys = document.getElementById(\"" + pcode + "_RefEdit\").DisplayText;";
            script += "var keylength = keys.length;";

            // One letter: rows bm2 and bm3 become read-only and bm1 takes the letter's kind.
            script += "if(keylength==1)";
            script += "{ if(keys!=\"b\" && keys!=\"c\" && keys!=\"k\"){MsgAlert(\"您输入的方式字中有错误的!\\n客户:k  部门:b  产品:c \\n\");";
            script += readOnlyInput(row1);
            script += readOnlyInput(row2);
            script += readOnlyInput(row3);
            script += clearKeys + "}";
            script += "else{";
            script += readOnlyInput(row2);
            script += readOnlyInput(row3);
            script += "if(keys==\"b\")";
            script += refControl(row1, "部门");
            script += label(row1, "部门");
            script += "}";
            script += "if(keys==\"c\")";
            script += refControl(row1, "产品");
            script += label(row1, "产品");
            script += "}";
            script += "if(keys==\"k\")";
            script += refControl(row1, "客户");
            script += label(row1, "客户");
            script += "}}}";

            // Two letters: row bm3 becomes read-only, and bm1 and bm2 take the first and second
            // letter's kind.
            script += "else if(keylength==2)";
            script += "{";
            script += "var key1=keys.substring(0,1);var key2=keys.substring(1,2);";
            script += "if((key1!=\"b\" && key1!=\"c\" && key1!=\"k\") || (key2!=\"b\" && key2!=\"c\" && key2!=\"k\")){MsgAlert(\"您输入的方式字中有错误的！\\n客户:k  部门:b  产品:c \\n\");";
            script += readOnlyInput(row1);
            script += readOnlyInput(row2);
            script += readOnlyInput(row3);
            script += clearKeys + "}";
            script += "else{";
            script += readOnlyInput(row3);
            script += "if(key1==\"b\")";
            script += refControl(row1, "部门");
            script += label(row1, "部门");
            script += "}";
            script += "else if(key1==\"c\")";
            script += refControl(row1, "产品");
            script += label(row1, "产品");
            script += "}";
            // The final else is reached only for k, since both letters were validated above.
            script += "else";
            script += refControl(row1, "客户");
            script += label(row1, "客户");
            script += "}";
            script += "if(key2==\"b\")";
            script += refControl(row2, "部门");
            script += label(row2, "部门");
            script += "}";
            script += "else if(key2==\"c\")";
            script += refControl(row2, "产品");
            script += label(row2, "产品");
            script += "}";
            script += "else";
            script += refControl(row2, "客户");
            script += label(row2, "客户");
            script += "}}";
            script += "}";

            // Three letters: each row takes the kind of the letter at its position.
            script += "else if(keylength==3)";
            script += "{";
            script += "var key1=keys.substring(0,1);var key2=keys.substring(1,2);var key3=keys.substring(2,3);";
            script += "if((key1!=\"b\" && key1!=\"c\" && key1!=\"k\") || (key2!=\"b\" && key2!=\"c\" && key2!=\"k\") || (key3!=\"b\" && key3!=\"c\" && key3!=\"k\")){MsgAlert(\"您输入的方式字中有错误的！\\n客户:k  部门:b  产品:c \\n\");";
            script += readOnlyInput(row1);
            script += readOnlyInput(row2);
            script += readOnlyInput(row3);
            script += clearKeys + "}";
            script += "else{";
            script += "if(key1==\"b\")";
            script += refControl(row1, "部门");
            script += label(row1, "部门");
            script += "}";
            script += "else if(key1==\"c\")";
            script += refControl(row1, "产品");
            script += label(row1, "产品");
            script += "}";
            script += "else ";
            script += refControl(row1, "客户");
            script += label(row1, "客户");
            script += "}";
            script += "if(key2==\"b\")";
            script += refControl(row2, "部门");
            script += label(row2, "部门");
            script += "}";
            script += "else if(key2==\"c\")";
            script += refControl(row2, "产品");
            script += label(row2, "产品");
            script += "}";
            script += "else ";
            script += refControl(row2, "客户");
            script += label(row2, "客户");
            script += "}";
            script += "if(key3==\"b\")";
            script += refControl(row3, "部门");
            script += label(row3, "部门");
            script += "}";
            script += "else if(key3==\"c\")";
            script += refControl(row3, "产品");
            script += label(row3, "产品");
            script += "}";
            script += "else";
            script += refControl(row3, "客户");
            script += label(row3, "客户");
            script += "}}";
            script += "}";

            // Empty keys reset all three rows to read-only inputs without a message.
            script += "else if (keylength==0)  {";
            script += readOnlyInput18(row1);
            script += readOnlyInput18(row2);
            script += readOnlyInput18(row3);
            script += "}";
            // More than three characters: the message asks for one to three characters, and
            // everything is reset.
            script += "else";
            script += "{";
            script += "MsgAlert(\"请输入1-3个字符！\\n客户:k  部门:b  产品:c \\n\");";
            script += clearKeys;
            script += readOnlyInput(row1);
            script += readOnlyInput(row2);
            script += readOnlyInput(row3);
            script += "}";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Parses a filter memo by position: with three children they are name, value and the name
        /// later put into sSQL; with any other count, the first two are name and that sSQL name,
        /// and no paramValue key is set. Fewer than two children throw NullReferenceException.
        /// </summary>
        private Hashtable GetFilterInfo(string connMemo)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(connMemo);
            XmlElement root = document.DocumentElement;
            int count = root.ChildNodes.Count;
            Hashtable info = new Hashtable();
            if (count == 3)
            {
                info["paramName"] = root.ChildNodes[0].InnerText;
                info["paramValue"] = root.ChildNodes[1].InnerText;
                info["fncaName"] = root.ChildNodes[2].InnerText;
            }
            else
            {
                info["paramName"] = root.ChildNodes[0].InnerText;
                info["fncaName"] = root.ChildNodes[1].InnerText;
            }
            return info;
        }

        /// <summary>
        /// Emits a BeforeBrowseWeb handler that filters this control's reference by the upstream's
        /// current keys. An empty upstream cancels the browse with a message naming the upstream
        /// row; otherwise the control is re-initialised with a filter on ckey, so keys k give
        /// cRefFilterSql="#FN[ckey]=N'k'", and the same for the class filter.
        /// </summary>
        private string GenerateFilter(string pcode, ChildConns aChildConn)
        {
            GetFilterInfo(aChildConn.Parammemo);
            string script = "";
            string upParam = aChildConn.UpParam;
            string upCode = upParam.Replace(".", "").ToLower();
            string upRef = upCode + "_RefEdit";
            string refEdit = pcode + "_RefEdit";
            script = script + "<script language=\"vbscript\" event=\"BeforeBrowseWeb(sXMLFilterPara,sSQL,Cancel)\" for=\"" + refEdit + "\">\n";
            script = script + "call " + refEdit + "_BeforeBrowseWeb(sXMLFilterPara,sSQL,Cancel)\n";
            script += "\t</script>\n";
            script += "\t<script language=\"vbscript\">\n";
            script = script + "\tfunction " + refEdit + "_BeforeBrowseWeb(sXMLFilterPara,sSQL,Cancel)\n";
            script += "\tdim keys\n";
            script = script + "\tkeys = document.getElementById(\"" + upRef + "\").getAttribute(\"DisplayText\")\n";
            // The outer if separates an upstream reference control (DisplayText attribute present)
            // from a plain one read through value; both branches build the same filter.
            script += "\tif not isnull(keys) then\n";
            script += "\tif keys = \"\" then\n";
            script += "\tCancel = True\n";
            script = script + "\tMsgAlert \"请先选择\"&document.getElementById(\"" + upCode + "_id1\").innerText\n";
            script += "\tsXMLFilterPara = \"\"\n";
            script += "\telse \n";
            script += "\tstrXMLFilter = \"<Ref>\"\n ";
            // Inside a VBScript string, "" stands for one quote character, so the emitted XML
            // attributes are properly quoted.
            script += "\tstrXMLFilter = strXMLFilter+\"<RefSet cRefFilterSql=\"\"#FN[ckey]=N'\"&keys &\"'\"\" cRefClassFilterSql=\"\"#FN[ckey]=N'\"&keys &\"'\"\"/>\"\n ";
            script += "\tstrXMLFilter = strXMLFilter+\"</Ref>\"\n";
            // The reference id comes from the global that FillContent saved for the slot whose
            // name appears anywhere in the code, tried as k1b, k2b, then k3b; a code containing
            // none of them gets no init call.
            if (pcode.IndexOf("k1b") >= 0)
            {
                script = script + "\tcall document.getElementById(\"" + refEdit + "\").init(document.OBJLogin,cstr(Refid_k1b_bg) ,false,cstr(strXMLFilter)) \n";
            }
            else if (pcode.IndexOf("k2b") >= 0)
            {
                script = script + "\tcall document.getElementById(\"" + refEdit + "\").init(document.OBJLogin,cstr(Refid_k2b_bg) ,false,cstr(strXMLFilter)) \n";
            }
            else if (pcode.IndexOf("k3b") >= 0)
            {
                script = script + "\tcall document.getElementById(\"" + refEdit + "\").init(document.OBJLogin,cstr(Refid_k3b_bg) ,false,cstr(strXMLFilter)) \n";
            }
            script += "\t";
            script += "\tend if\n";
            script += "\telse\n";
            script = script + "\tkeys = document.getElementById(\"" + upRef + "\").value\n";
            script += "\tif keys = \"\" then\n";
            script += "\tCancel = True\n";
            script = script + "\tMsgAlert \"请先选择\"&document.getElementById(\"" + upCode + "_id1\").innerText\n";
            script += "\tsXMLFilterPara = \"\"\n";
            script += "\telse \n";
            script += "\tstrXMLFilter = \"<Ref>\"\n ";
            script += "\tstrXMLFilter = strXMLFilter+\"<RefSet cRefFilterSql=\"\"#FN[ckey]=N'\"&keys &\"'\"\" cRefClassFilterSql=\"\"#FN[ckey]=N'\"&keys &\"'\"\"/>\"\n ";
            script += "\tstrXMLFilter = strXMLFilter+\"</Ref>\"\n";
            if (pcode.IndexOf("k1b") >= 0)
            {
                script = script + "\tcall document.getElementById(\"" + refEdit + "\").init(document.OBJLogin,cstr(Refid_k1b_bg) ,false,cstr(strXMLFilter)) \n";
            }
            else if (pcode.IndexOf("k2b") >= 0)
            {
                script = script + "\tcall document.getElementById(\"" + refEdit + "\").init(document.OBJLogin,cstr(Refid_k2b_bg) ,false,cstr(strXMLFilter)) \n";
            }
            else if (pcode.IndexOf("k3b") >= 0)
            {
                script = script + "\tcall document.getElementById(\"" + refEdit + "\").init(document.OBJLogin,cstr(Refid_k3b_bg) ,false,cstr(strXMLFilter)) \n";
            }
            script += "\t";
            script += "\tend if\n";
            script += "\tend if\n";
            script += "\tend function\n";
            script += "\t</script>";
            return script;
        }

        /// <summary>
        /// Emits a VBScript AfterBrowse handler for an upper of a multi-parent group; after each
        /// reference browse it runs dealMultiParent, which refills the children once all uppers
        /// have values.
        /// </summary>
        private string GenerateAfterBrowse(string pcode)
        {
            string script = "";
            script = script + "<script language=\"vbscript\" event=\"AfterBrowse(RstClass,RstGrid,sXML)\" for=\"" + pcode + "_RefEdit\">\n";
            script = script + "call " + pcode + "_RefEdit_AfterBrowse(RstClass,RstGrid,sXML)\n";
            script += "\t</script>\n";
            script += "\t<script language=\"vbscript\">\n";
            script = script + "\tfunction " + pcode + "_RefEdit_AfterBrowse(RstClass,RstGrid,sXML)\n";
            script += "dealMultiParent()";
            script += "\tend function\n";
            script += "\t</script>";
            return script;
        }

        /// <summary>
        /// Same as GenerateAfterBrowse, for an upper of an m1-parent group, running
        /// dealMultiParent1.
        /// </summary>
        private string GenerateAfterBrowse1(string pcode)
        {
            string script = "";
            script = script + "<script language=\"vbscript\" event=\"AfterBrowse(RstClass,RstGrid,sXML)\" for=\"" + pcode + "_RefEdit\">\n";
            script = script + "call " + pcode + "_RefEdit_AfterBrowse(RstClass,RstGrid,sXML)\n";
            script += "\t</script>\n";
            script += "\t<script language=\"vbscript\">\n";
            script = script + "\tfunction " + pcode + "_RefEdit_AfterBrowse(RstClass,RstGrid,sXML)\n";
            script += "dealMultiParent1()";
            script += "\tend function\n";
            script += "\t</script>";
            return script;
        }

        /// <summary>
        /// Emits &lt;code&gt;_dealsimchange for a simple-parent child with a critic box: choosing
        /// option 1 disables the list and ticks the box; any other choice only unticks it.
        /// </summary>
        private string GenerateSimChange(string pcode)
        {
            string script = "<script language = javascript>";
            script = script + "function " + pcode + "_dealsimchange(){";
            script = script + "if(document.getElementById(\"" + pcode + "_RefEdit\").selectedIndex == 1){";
            script = script + "document.getElementById(\"" + pcode + "_RefEdit\").disabled = true;";
            script = script + "document.getElementById(\"" + pcode + "_c\").checked = true;";
            script += "}";
            script += "else{";
            script = script + "document.getElementById(\"" + pcode + "_c\").checked = false;";
            script += "}";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits &lt;upstream&gt;_dealSimparent for the upstream's change event. For a list
        /// upstream it first syncs the upstream's own critic box. Then, when the upstream has a
        /// value, it asks the host through GetChildValue for this child's content, passing that
        /// single value with needdb "0", and fills the child with FillContent.
        /// </summary>
        private string GenerateSimpleParent(string pcode, ChildConns aChildConn)
        {
            string upCode = aChildConn.UpParam.Replace(".", "").ToLower();
            string upRef = upCode + "_RefEdit";
            string script = "";
            // The memo names the assembly, class and method that compute the child values; they
            // become the first three string arguments, e.g.
            // GetChildValue("a.dll","C","M",paramarray,"0").
            string[] info = GetConnectionInfo(aChildConn.Parammemo);
            script += "<script language=\"javascript\">";
            script = script + "function " + upCode + "_dealSimparent(){";
            script += "var paramarray = new Array();";
            script = script + "if(document.getElementById(\"" + upRef + "\").getAttribute(\"DisplayText\") == null){";
            // For a list upstream with its own critic box, choosing option 1, its default, locks
            // it and ticks the box; any other option unlocks it and unticks the box.
            script = script + "if(document.getElementById(\"" + upCode + "_c\") != null && document.getElementById(\"" + upRef + "\").selectedIndex == 1){";
            script = script + "document.getElementById(\"" + upRef + "\").disabled = true;";
            script = script + "document.getElementById(\"" + upCode + "_c\").checked = true;";
            script += "}";
            script += "else{";
            script = script + "document.getElementById(\"" + upRef + "\").disabled = false;";
            script = script + "document.getElementById(\"" + upCode + "_c\").checked = false;";
            script += "}";
            script = script + "if(document.getElementById(\"" + upRef + "\").value != \"\"){";
            script = script + "paramarray[0] = document.getElementById(\"" + upRef + "\").value;";
            script += "var result =GetChildValue(\"";
            for (int i = 0; i < info.Length; i++)
            {
                if (i != info.Length - 1)
                {
                    script = script + info[i] + "\",\"";
                }
                else
                {
                    script = script + info[i] + "\"";
                }
            }
            script += ",paramarray,\"0\");";
            script = script + "FillContent(\"" + pcode + "\",result);";
            script += "}";
            script += "}";
            // A reference upstream is read through Text instead of value; the rest is the same
            // call.
            script += "else{";
            script = script + "if(document.getElementById(\"" + upRef + "\").Text != \"\"){";
            script = script + "paramarray[0] = document.getElementById(\"" + upRef + "\").Text;";
            script += "var result =GetChildValue(\"";
            for (int i = 0; i < info.Length; i++)
            {
                if (i != info.Length - 1)
                {
                    script = script + info[i] + "\",\"";
                }
                else
                {
                    script = script + info[i] + "\"";
                }
            }
            script += ",paramarray,\"0\");";
            script = script + "FillContent(\"" + pcode + "\",result);";
            script += "}";
            script += "}";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits dealMultiParent: it reads the Text of every upper and, only when all of them are
        /// non-empty, asks the host for each child's content with needdb "1" and fills it with
        /// FillContent. Each child uses the memo stored for it in ConnectionInfo.
        /// </summary>
        private string GenerateMultiParent(ArrayList UpParent, ArrayList DownChild, Hashtable ConnectionInfo)
        {
            string script = "";
            script += "<script language=\"javascript\">";
            script += "function dealMultiParent(){";
            int count = UpParent.Count;
            script += "var paramarray = new Array();";
            for (int i = 0; i < count; i++)
            {
                script = script + "var p" + i.ToString() + " = document.getElementById(\"" + UpParent[i].ToString() + "_RefEdit\").Text;";
                script = script + "paramarray[" + i.ToString() + "] = p" + i.ToString() + ";";
            }
            script += "if(";
            for (int i = 0; i < count; i++)
            {
                if (i != count - 1)
                {
                    // The conditions are joined with &&, so a single empty upper skips the whole
                    // refill.
                    script = script + "p" + i.ToString() + "!=\"\" &&";
                }
                else
                {
                    script = script + "p" + i.ToString() + "!=\"\"";
                }
            }
            script += "){";
            // The loop count comes from ConnectionInfo, which also holds the m1-parent children,
            // so DownChild must have at least that many entries.
            for (int index = 0; index < ConnectionInfo.Count; index++)
            {
                string[] info = GetConnectionInfo(ConnectionInfo[DownChild[index]].ToString());
                script = script + "var result" + index.ToString() + "=GetChildValue(\"";
                for (int g = 0; g < info.Length; g++)
                {
                    if (g != info.Length - 1)
                    {
                        script = script + info[g] + "\",\"";
                    }
                    else
                    {
                        script = script + info[g] + "\"";
                    }
                }
                script += ",paramarray,\"1\");";
                script = script + "FillContent(\"" + DownChild[index].ToString() + "\",result" + index.ToString() + ");";
            }
            script += "}";
            script += "}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Emits dealMultiParent1: like dealMultiParent, but a single call through GetChildValue1,
        /// using the first child's memo, returns rows for all the children at once. Three children
        /// are filled by FillContent1 and any other count by FillContent2 with the first two, so
        /// the group needs at least two children.
        /// </summary>
        private string GenerateMultiParent1(ArrayList UpParent, ArrayList DownChild, Hashtable ConnectionInfo)
        {
            string script = "";
            script += "<script language=\"javascript\">";
            script += "function dealMultiParent1(){";
            int count = UpParent.Count;
            script += "var paramarray = new Array();";
            for (int i = 0; i < count; i++)
            {
                script = script + "var p" + i.ToString() + " = document.getElementById(\"" + UpParent[i].ToString() + "_RefEdit\").Text;";
                script = script + "paramarray[" + i.ToString() + "] = p" + i.ToString() + ";";
            }
            script += "if(";
            for (int i = 0; i < count; i++)
            {
                if (i != count - 1)
                {
                    script = script + "p" + i.ToString() + "!=\"\" &&";
                }
                else
                {
                    script = script + "p" + i.ToString() + "!=\"\"";
                }
            }
            script += "){";
            string[] info = GetConnectionInfo(ConnectionInfo[DownChild[0]].ToString());
            script += "var result=GetChildValue1(\"";
            for (int g = 0; g < info.Length; g++)
            {
                if (g != info.Length - 1)
                {
                    script = script + info[g] + "\",\"";
                }
                else
                {
                    script = script + info[g] + "\"";
                }
            }
            script += ",paramarray,\"1\");";
            if (DownChild.Count == 3)
            {
                script = script + "FillContent1(\"" + DownChild[0].ToString() + "\",\"" + DownChild[1].ToString() + "\",\"" + DownChild[2].ToString() + "\",result);";
            }
            else
            {
                script = script + "FillContent2(\"" + DownChild[0].ToString() + "\",\"" + DownChild[1].ToString() + "\",result);";
            }
            script += "}";
            script += "}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Returns the inner text of the assembly, class and method child elements of a connection
        /// memo, in that order; a missing element makes the indexer return null, and reading its
        /// InnerText throws NullReferenceException.
        /// </summary>
        private string[] GetConnectionInfo(string conninfo)
        {
            string[] info = new string[3];
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(conninfo);
            info[0] = document.DocumentElement["assembly"].InnerText;
            info[1] = document.DocumentElement["class"].InnerText;
            info[2] = document.DocumentElement["method"].InnerText;
            return info;
        }

        /// <summary>
        /// Emits GetFSZHandler(paramID, keys), which wraps its two arguments in a service request
        /// for MainForm.CallService. The request names method GetFSZHandler with paramnumber 2, so
        /// CallService takes its two-argument path and calls the service's GetFSZHandler(session,
        /// paramID, keys). The reply, a parameter list that AddRows reads, or "" on failure, is
        /// returned as is.
        /// </summary>
        private string GenFSZHandler()
        {
            return "\r\n<script language=javascript>\r\nfunction GetFSZHandler(FunParamID,keys)\r\n{\r\n\tvar obj1=new ActiveXObject(\"MSXML2.DOMDocument\");\r\n\tvar root=obj1.createElement(\"service\");\r\n\troot.setAttribute(\"classname\",\"FunctionService\");\r\n\tobj1.appendChild(root);\r\n\t\r\n\tvar method = obj1.createElement(\"method\");\r\n\tmethod.setAttribute(\"methodname\",\"GetFSZHandler\");\r\n\tmethod.setAttribute(\"paramnumber\",\"2\");\r\n\troot.appendChild(method);\r\n\t\r\n\tvar param0 = obj1.createElement(\"param\");\r\n\tparam0.setAttribute(\"name\",\"string\");\r\n\tparam0.setAttribute(\"value\",FunParamID);\r\n\tmethod.appendChild(param0);\r\n\tvar param1 = obj1.createElement(\"param\");\r\n\tparam1.setAttribute(\"name\",\"string\");\r\n\tparam1.setAttribute(\"value\",keys);\r\n\tmethod.appendChild(param1);\r\n\t\r\n\tvar xmlMessage = document.MainForm.CallService(obj1.xml);\r\n\treturn xmlMessage;\r\n}\r\n</script>\r\n";
        }

        /// <summary>
        /// Emits GetChildValue, which packs an assembly, class, method, parameter values and the
        /// needdb flag into a request for MainForm.CallParamService. The class name is set as an
        /// attribute of the assembly element, which is where CallParamService reads it; each value
        /// becomes a param element's paramname attribute, in array order.
        /// </summary>
        private string GenGetValue()
        {
            string script = "<script language=\"javascript\">";
            script += "function GetChildValue(assemblyName,className,methodName,paramarray,isneeddb){";
            script += "var obj1=new ActiveXObject(\"MSXML2.DOMDocument\");";
            script += "var root=obj1.createElement(\"service\");";
            script += "root.setAttribute(\"classname\",\"FunctionParamService\");";
            script += "obj1.appendChild(root);";
            script += "var assembly = obj1.createElement(\"assembly\");";
            script += "assembly.setAttribute(\"assemblyname\",assemblyName);";
            script += "root.appendChild(assembly);";
            script += "var aclass = obj1.createElement(\"class\");assembly.setAttribute(\"classname\",className);root.appendChild(aclass);";
            script += "var method = obj1.createElement(\"method\");method.setAttribute(\"methodname\",methodName);root.appendChild(method);";
            script += "var params = obj1.createElement(\"params\");root.appendChild(params);";
            script += "for(var i=0; i<paramarray.length;i++){var paramname = paramarray[i];";
            script += "var param = obj1.createElement(\"param\");param.setAttribute(\"paramname\",paramname);";
            script += "params.appendChild(param);}";
            script += "var needdb = obj1.createElement(\"isneeddb\");";
            script += "needdb.setAttribute(\"needdb\",isneeddb);root.appendChild(needdb);";
            script += " var xmlMessage = document.MainForm.CallParamService(obj1.xml);";
            script += "return xmlMessage;";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Same request builder under the name dealMultiParent1 calls.
        /// </summary>
        private string GenGetValue1()
        {
            string script = "<script language=\"javascript\">";
            script += "function GetChildValue1(assemblyName,className,methodName,paramarray,isneeddb){";
            script += "var obj1=new ActiveXObject(\"MSXML2.DOMDocument\");";
            script += "var root=obj1.createElement(\"service\");";
            script += "root.setAttribute(\"classname\",\"FunctionParamService\");";
            script += "obj1.appendChild(root);";
            script += "var assembly = obj1.createElement(\"assembly\");";
            script += "assembly.setAttribute(\"assemblyname\",assemblyName);";
            script += "root.appendChild(assembly);";
            script += "var aclass = obj1.createElement(\"class\");assembly.setAttribute(\"classname\",className);root.appendChild(aclass);";
            script += "var method = obj1.createElement(\"method\");method.setAttribute(\"methodname\",methodName);root.appendChild(method);";
            script += "var params = obj1.createElement(\"params\");root.appendChild(params);";
            script += "for(var i=0; i<paramarray.length;i++){var paramname = paramarray[i];";
            script += "var param = obj1.createElement(\"param\");param.setAttribute(\"paramname\",paramname);";
            script += "params.appendChild(param);}";
            script += "var needdb = obj1.createElement(\"isneeddb\");";
            script += "needdb.setAttribute(\"needdb\",isneeddb);root.appendChild(needdb);";
            script += " var xmlMessage = document.MainForm.CallParamService(obj1.xml);";
            script += "return xmlMessage;";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits FillContent(rowCode, xml), which fills one child row from the host's reply. An
        /// unparsable reply returns without changes, and a reply with a single root child locks the
        /// control. Otherwise the useref element chooses the form: "false" builds a list with the
        /// default first and the list rows after it; anything else builds a reference control
        /// initialised with the reply's refID that shows the default.
        /// </summary>
        private string GenFillContent()
        {
            string script = "<script language=\"javascript\">";
            script += "function FillContent(refTdID, result){";
            script += "var obj1=new ActiveXObject(\"MSXML2.DOMDocument\");var err;obj1.loadXML(result);";
            // When loadXML fails documentElement is null, so reading childNodes throws and the
            // catch returns.
            script += "var root = obj1.documentElement;try{var llll = root.childNodes.length;}catch(err){return;}";
            script += "if(root.childNodes.length == 1){document.getElementById(refTdID+\"_RefEdit\").Enabled = \"0\";}";
            script += "else{var akey = root.selectSingleNode(\"key\");var keyvalue;keyvalue = akey.text;var adefault = root.selectSingleNode(\"default\");";
            script += "var alist = root.selectSingleNode(\"list\");var ifreadonly = root.selectSingleNode(\"readonly\");";
            script += "var ifref = root.selectSingleNode(\"useref\");var refid = root.selectSingleNode(\"refID\");";
            script += "var isref = ifref.text;if(isref == \"false\"){";
            script += "document.getElementById(refTdID+\"_id3\").innerHTML = \"<SELECT style='font-size:9pt;WIDTH: 200px' class='CommonText' id='\"+refTdID+\"_RefEdit\" +\"'><option></option></SELECT>\";";
            // The default's first child is its code and its second its name, shown as (默认) plus
            // the name. When key is non-empty and the row has a critic box, the box is enabled and
            // ticked and the list disabled.
            script += "var dfcode = adefault.childNodes(0).text;var dfname = \"(默认)\"+adefault.childNodes(1).text;";
            script += "if(keyvalue != \"\"){document.getElementById(refTdID+\"_RefEdit\").options.add(new Option(dfname,dfcode));";
            script += "document.getElementById(refTdID+\"_RefEdit\").options[1].selected = true;document.getElementById(refTdID+\"_RefEdit\").options[1].selected = true;";
            script += "if(document.getElementById(refTdID+\"_c\") != null){document.getElementById(refTdID+\"_c\").disabled = false;";
            script += "document.getElementById(refTdID+\"_c\").checked = true;document.getElementById(refTdID+\"_RefEdit\").disabled = true;}}";
            script += "else{document.getElementById(refTdID+\"_RefEdit\").options.add(new Option(dfname,dfcode));";
            script += "document.getElementById(refTdID+\"_RefEdit\").options[1].selected = true;}";
            // Each list row contributes its first child as the option value and its second as the
            // option text.
            script += "var listnum = alist.childNodes.length;for(var i=0; i<listnum; i++){var rowcode = alist.childNodes(i).childNodes(0).text;";
            script += "var rowtext = alist.childNodes(i).childNodes(1).text;document.getElementById(refTdID+\"_RefEdit\").options.add(new Option(rowtext,rowcode));}";
            script += "if(keyvalue != \"\" && document.getElementById(refTdID+\"_c\") != null){\tdocument.getElementById(refTdID+\"_RefEdit\").disabled = true;}";
            // A critic row's list gets a change handler that locks it and ticks the box when
            // option 1, the default, is chosen.
            script += "if(document.getElementById(refTdID+\"_c\") != null){document.getElementById(refTdID+\"_RefEdit\").onchange = function(){if(document.getElementById(refTdID+\"_RefEdit\").selectedIndex == 1){document.getElementById(refTdID+\"_RefEdit\").disabled = true;document.getElementById(refTdID+\"_c\").checked = true;}}}";
            script += "}";
            script += "else{";
            script += "var refeditString = \"<object classid=\\\"clsid:4FBF0EE6-29A7-4186-BFCA-A30B2C7C75FD\\\" id=\\\"\"+refTdID+\"_RefEdit\"+\"\\\" width=\\\"\"+200+\"\\\" height=\\\"\"+20+\"\\\" style=\\\"FONT-SIZE: 9pt; COLOR: #000000; FONT-FAMILY: 宋体\\\">\";";
            script += "refeditString += \"<param name=\\\"_ExtentX\\\" value=\\\"7408\\\">\";";
            script += "refeditString += \"<param name=\\\"_ExtentY\\\" value=\\\"503\\\">\";";
            script += "refeditString += \"<param name=\\\"Alignment\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"Appearance\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"BackColor\\\" value=\\\"16777215\\\">\";";
            script += "refeditString += \"<param name=\\\"BadStr\\\" value=\\\"&lt;&gt;'&quot;|&amp;,\\\">\";";
            script += "refeditString += \"<param name=\\\"BadStrEx\\\" value>\";";
            script += "refeditString += \"<param name=\\\"BadStrException\\\" value>\";";
            script += "refeditString += \"<param name=\\\"BorderStyle\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"BottomLine\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"DateFormatStr\\\" value=\\\"YYYY-MM-DD\\\">\";";
            script += "refeditString += \"<param name=\\\"Enabled\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"EstopPaste\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"ForeColor\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"Locked\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"MaxLength\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"MaxLengthInBytes\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"MultiLine\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"NumPoint\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"OkCancel\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"PasswordChar\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"Reserved\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"ScrollBars\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"SelLength\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"SelStart\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"SelText\\\" value>\";";
            script += "refeditString += \"<param name=\\\"DisplayText\\\" value>\";";
            script += "refeditString += \"<param name=\\\"UTooltipText\\\" value>\";";
            script += "refeditString += \"<param name=\\\"RefType\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"Text\\\" value>\";";
            script += "refeditString += \"<param name=\\\"Valid\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"AutoHideCmd\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"AutoDisplayText\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"</object>\";";
            // An empty refID stops with a message; otherwise the new control is initialised. With
            // key non-empty the critic box is enabled and ticked and the control locked; that
            // branch expects the row to have a _c checkbox.
            script += "document.getElementById(refTdID+\"_id3\").innerHTML = refeditString;if(refid.text == \"\"){MsgAlert(\"refID 不能为空！\");return 0;}var nextstep = InitRefEdit(refTdID+\"_RefEdit\",refid.text,\"\");";
            script += "if(nextstep != \"false\"){var dfcode = adefault.childNodes(0).text;var dfname = adefault.childNodes(1).text;if(keyvalue != \"\"){";
            script += "document.getElementById(refTdID+\"_c\").disabled = false;document.getElementById(refTdID+\"_c\").checked = true;document.getElementById(refTdID+\"_RefEdit\").DisplayText = dfname;document.getElementById(refTdID+\"_RefEdit\").Enabled = \"0\";}";
            script += "else{document.getElementById(refTdID+\"_RefEdit\").DisplayText = dfname;}";
            // The default is stored in obj_bg and the reference id in the matching Refid global
            // when the row code ends in k1b, k2b or k3b; GenerateCommonCritic restores these
            // values when the box is ticked, and GenerateFilter re-initialises with these ids.
            script += "document.getElementById(refTdID+\"_RefEdit\").Text = dfcode;var refid_length = refTdID.length;if(refTdID.substring(refid_length-3) == \"k1b\"){obj_bg.k1btext = dfcode;obj_bg.k1bdtext = dfname;Refid_k1b_bg = refid.text;}";
            script += "else if(refTdID.substring(refid_length-3) == \"k2b\"){obj_bg.k2btext = dfcode;obj_bg.k2bdtext = dfname;Refid_k2b_bg = refid.text;}";
            script += "else if(refTdID.substring(refid_length-3) == \"k3b\"){obj_bg.k3btext = dfcode;obj_bg.k3bdtext = dfname;Refid_k3b_bg = refid.text;}";
            script += "}}}}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Emits FillContent1 for three-child groups. Without any row element, every child is
        /// locked and, if a summary row exists, all three summary lists are reset and disabled.
        /// Otherwise each reply row, up to three, gives a name and a reference id: the child
        /// becomes a new reference control labelled with the name, and its summary row is enabled
        /// and relabelled name+汇总 and 按+name+汇总.
        /// </summary>
        private string GenFillContent1()
        {
            string script = "<script language=\"javascript\">";
            script += "function FillContent1(refTdID1,refTdID2,refTdID3, result){";
            script += "var obj1=new ActiveXObject(\"MSXML2.DOMDocument\");var err;obj1.loadXML(result);";
            script += "var root = obj1.documentElement;var rownum;try{rownum = root.childNodes.length;}catch(err){return;}";
            script += "if(root.selectSingleNode(\"row\") == null){document.getElementById(refTdID1+\"_RefEdit\").Enabled = \"0\";";
            script += "document.getElementById(refTdID2+\"_RefEdit\").Enabled = \"0\";document.getElementById(refTdID3+\"_RefEdit\").Enabled = \"0\";";
            // Summary rows are found by replacing bm1, bm2 and bm3 with b1h, b2h and b3h, so child
            // xbm1 has summary row xb1h; only the first summary row's existence is checked before
            // all three are changed.
            script += "var hz1 = refTdID1.replace(\"bm1\",\"b1h\");var hz2 = refTdID2.replace(\"bm2\",\"b2h\");var hz3 = refTdID3.replace(\"bm3\",\"b3h\");";
            script += "if(document.getElementById(hz1+\"_RefEdit\") != null){document.getElementById(hz1+\"_RefEdit\").selectedIndex = 0;";
            script += "document.getElementById(hz2+\"_RefEdit\").selectedIndex = 0;document.getElementById(hz3+\"_RefEdit\").selectedIndex = 0;";
            script += "document.getElementById(hz1+\"_RefEdit\").disabled = true;document.getElementById(hz2+\"_RefEdit\").disabled = true;";
            script += "document.getElementById(hz3+\"_RefEdit\").disabled = true;}}";
            script += "else{for(var i = 0; i<rownum; i++){var refTdID;var hzid;if(i == 0){refTdID = refTdID1;hzid = refTdID1.replace(\"bm1\",\"b1h\");}";
            script += "else if(i == 1){refTdID = refTdID2;hzid = refTdID2.replace(\"bm2\",\"b2h\");}";
            script += "else if(i == 2){refTdID = refTdID3;hzid = refTdID3.replace(\"bm3\",\"b3h\");}";
            script += "var name = root.childNodes(i).childNodes(0).text;var refid = root.childNodes(i).childNodes(1).text;";
            script += "var refeditString = \"<object classid=\\\"clsid:4FBF0EE6-29A7-4186-BFCA-A30B2C7C75FD\\\" id=\\\"\"+refTdID+\"_RefEdit\"+\"\\\" width=\\\"\"+200+\"\\\" height=\\\"\"+20+\"\\\" style=\\\"FONT-SIZE: 9pt; COLOR: #000000; FONT-FAMILY: 宋体\\\">\";";
            script += "refeditString += \"<param name=\\\"_ExtentX\\\" value=\\\"7408\\\">\";";
            script += "refeditString += \"<param name=\\\"_ExtentY\\\" value=\\\"503\\\">\";";
            script += "refeditString += \"<param name=\\\"Alignment\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"Appearance\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"BackColor\\\" value=\\\"16777215\\\">\";";
            script += "refeditString += \"<param name=\\\"BadStr\\\" value=\\\"&lt;&gt;'&quot;|&amp;,\\\">\";";
            script += "refeditString += \"<param name=\\\"BadStrEx\\\" value>\";";
            script += "refeditString += \"<param name=\\\"BadStrException\\\" value>\";";
            script += "refeditString += \"<param name=\\\"BorderStyle\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"BottomLine\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"DateFormatStr\\\" value=\\\"YYYY-MM-DD\\\">\";";
            script += "refeditString += \"<param name=\\\"Enabled\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"EstopPaste\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"ForeColor\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"Locked\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"MaxLength\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"MaxLengthInBytes\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"MultiLine\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"NumPoint\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"OkCancel\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"PasswordChar\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"Reserved\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"ScrollBars\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"SelLength\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"SelStart\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"SelText\\\" value>\";";
            script += "refeditString += \"<param name=\\\"DisplayText\\\" value>\";";
            script += "refeditString += \"<param name=\\\"UTooltipText\\\" value>\";";
            script += "refeditString += \"<param name=\\\"RefType\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"Text\\\" value>\";";
            script += "refeditString += \"<param name=\\\"Valid\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"AutoHideCmd\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"AutoDisplayText\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"</object>\";";
            script += "document.getElementById(refTdID+\"_id3\").innerHTML = refeditString;InitRefEdit(refTdID+\"_RefEdit\",refid,\"\");";
            script += "document.getElementById(refTdID+\"_id1\").innerText = name;document.getElementById(refTdID+\"_id2\").innerText = name;";
            script += "if(document.getElementById(hzid+\"_RefEdit\") != null){document.getElementById(hzid+\"_id1\").innerText = name+\"汇总\";";
            script += "document.getElementById(hzid+\"_id2\").innerText = \"按\"+name+\"汇总\";document.getElementById(hzid+\"_RefEdit\").disabled = false;}";
            script += "}}}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Same as FillContent1 for two-child groups, using the bm1 and bm2 rows and their b1h and
        /// b2h summary rows.
        /// </summary>
        private string GenFillContent2()
        {
            string script = "<script language=\"javascript\">";
            script += "function FillContent2(refTdID1,refTdID2,result){";
            script += "var obj1=new ActiveXObject(\"MSXML2.DOMDocument\");var err;obj1.loadXML(result);";
            script += "var root = obj1.documentElement;var rownum;try{rownum = root.childNodes.length;}catch(err){return;}";
            script += "if(root.selectSingleNode(\"row\") == null){document.getElementById(refTdID1+\"_RefEdit\").Enabled = \"0\";";
            script += "document.getElementById(refTdID2+\"_RefEdit\").Enabled = \"0\";";
            script += "var hz1 = refTdID1.replace(\"bm1\",\"b1h\");var hz2 = refTdID2.replace(\"bm2\",\"b2h\");";
            script += "if(document.getElementById(hz1+\"_RefEdit\") != null){document.getElementById(hz1+\"_RefEdit\").selectedIndex = 0;";
            script += "document.getElementById(hz2+\"_RefEdit\").selectedIndex = 0;";
            script += "document.getElementById(hz1+\"_RefEdit\").disabled = true;document.getElementById(hz2+\"_RefEdit\").disabled = true;";
            script += "}}";
            script += "else{for(var i = 0; i<rownum; i++){var refTdID;var hzid;if(i == 0){refTdID = refTdID1;hzid = refTdID1.replace(\"bm1\",\"b1h\");}";
            script += "else if(i == 1){refTdID = refTdID2;hzid = refTdID2.replace(\"bm2\",\"b2h\");}";
            script += "var name = root.childNodes(i).childNodes(0).text;var refid = root.childNodes(i).childNodes(1).text;";
            script += "var refeditString = \"<object classid=\\\"clsid:4FBF0EE6-29A7-4186-BFCA-A30B2C7C75FD\\\" id=\\\"\"+refTdID+\"_RefEdit\"+\"\\\" width=\\\"\"+200+\"\\\" height=\\\"\"+20+\"\\\" style=\\\"FONT-SIZE: 9pt; COLOR: #000000; FONT-FAMILY: 宋体\\\">\";";
            script += "refeditString += \"<param name=\\\"_ExtentX\\\" value=\\\"7408\\\">\";";
            script += "refeditString += \"<param name=\\\"_ExtentY\\\" value=\\\"503\\\">\";";
            script += "refeditString += \"<param name=\\\"Alignment\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"Appearance\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"BackColor\\\" value=\\\"16777215\\\">\";";
            script += "refeditString += \"<param name=\\\"BadStr\\\" value=\\\"&lt;&gt;'&quot;|&amp;,\\\">\";";
            script += "refeditString += \"<param name=\\\"BadStrEx\\\" value>\";";
            script += "refeditString += \"<param name=\\\"BadStrException\\\" value>\";";
            script += "refeditString += \"<param name=\\\"BorderStyle\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"BottomLine\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"DateFormatStr\\\" value=\\\"YYYY-MM-DD\\\">\";";
            script += "refeditString += \"<param name=\\\"Enabled\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"EstopPaste\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"ForeColor\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"Locked\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"MaxLength\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"MaxLengthInBytes\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"MultiLine\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"NumPoint\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"OkCancel\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"PasswordChar\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"Reserved\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"ScrollBars\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"SelLength\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"SelStart\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"SelText\\\" value>\";";
            script += "refeditString += \"<param name=\\\"DisplayText\\\" value>\";";
            script += "refeditString += \"<param name=\\\"UTooltipText\\\" value>\";";
            script += "refeditString += \"<param name=\\\"RefType\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"Text\\\" value>\";";
            script += "refeditString += \"<param name=\\\"Valid\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"<param name=\\\"AutoHideCmd\\\" value=\\\"0\\\">\";";
            script += "refeditString += \"<param name=\\\"AutoDisplayText\\\" value=\\\"1\\\">\";";
            script += "refeditString += \"</object>\";";
            script += "document.getElementById(refTdID+\"_id3\").innerHTML = refeditString;InitRefEdit(refTdID+\"_RefEdit\",refid,\"\");";
            script += "document.getElementById(refTdID+\"_id1\").innerText = name;document.getElementById(refTdID+\"_id2\").innerText = name;";
            script += "if(document.getElementById(hzid+\"_RefEdit\") != null){document.getElementById(hzid+\"_id1\").innerText = name+\"汇总\";";
            script += "document.getElementById(hzid+\"_id2\").innerText = \"按\"+name+\"汇总\";document.getElementById(hzid+\"_RefEdit\").disabled = false;}";
            script += "}}}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Emits ShowAll for the 更多 button. Its label is the state: 更多 shows every row after the
        /// eighth, allows page scrolling and sets the label to 收拢; any other label hides those
        /// rows, hides scrolling and sets the label back.
        /// </summary>
        private string GenShowAll()
        {
            string script = "<script language=\"javascript\">";
            script += "function ShowAll(){";
            script += "if(document.getElementById(\"showall\").value == \"更多\"){";
            script += "var pcount = pArray.length;";
            script += "for(var i=8;i<pcount;i++){";
            script += "var pcode =pArray[i].substring(0,pArray[i].indexOf(\"_\"));";
            script += "document.getElementById(pcode+\"_id\").style.display =\"\";";
            script += "document.body.style.overflow='';";
            script += "}";
            script += "document.getElementById(\"showall\").value = \"收拢\";}";
            script += "else{";
            script += "var pcount = pArray.length;";
            script += "for(var i=8;i<pcount;i++){";
            script += "var pcode =pArray[i].substring(0,pArray[i].indexOf(\"_\"));";
            script += "document.getElementById(pcode+\"_id\").style.display =\"none\";";
            script += "document.body.style.overflow='hidden';";
            script += "}";
            script += "document.getElementById(\"showall\").value = \"更多\";}";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits DelRows, which calls deleteRow() with no index on the table body once for each id
        /// recorded in newrowid, then clears newrowid. It removes rows by count, not by id, pairing
        /// with AddRows, which records each row it appends there. Extra arguments passed by callers
        /// are ignored by JavaScript.
        /// </summary>
        private string GenDelRows()
        {
            return "\r\n<script language=\"javascript\">\r\nfunction DelRows(tableID)\r\n{\r\n    \r\n //   alert(\"delrows:\"+tableID);\r\n\t\r\n\r\n\r\n\t\r\n\tvar strfsz = document.getElementById(\"newrowid\").value;\r\n\tvar fszArray = new Array();\r\n\tfszArray = strfsz.split(\"?\");\r\n\r\n\t\r\n\tfor(var i=0; i<fszArray.length-1;i++)\r\n\t{\r\n\t\tdocument.getElementById(tableID).deleteRow();\r\n\t}\r\n\tdocument.getElementById(\"newrowid\").value = \"\";\r\n\t\r\n}\r\n\r\n\r\n</script>\r\n\r\n\r\n\r\n";
        }

        /// <summary>
        /// Emits AddRows, which lays out the parameters returned by GetFSZHandler. The first
        /// parameter reuses the row that triggered it; each further parameter gets an appended row
        /// whose control id is recorded in newrowid. Names 批号 and 业务类型 get plain inputs, 部门 and 职员
        /// get read-only inputs in the HR scenario, and others get reference controls chosen by
        /// RefControlInit.
        /// </summary>
        private string GenAddRows()
        {
            // Trace for rowID abc_id and three parameters: labels go into abc_id1 and abc_id2, the
            // first control becomes abc_RefEdit (every "_id" replaced), the new controls are
            // abc_id1n and abc_id2n, and newrowid ends as "abc_id1n?abc_id2n?".
            return "\r\n<script language=\"javascript\">\r\nfunction AddRows(tableID,rowID,strXML,bizScenario){\r\nvar pcode = new Array();\r\nvar pname = new Array();\r\nvar pdescri = new Array();\r\n\r\nvar obj1=new ActiveXObject(\"MSXML2.DOMDocument\");\r\nobj1.loadXML(strXML);\r\n\r\nvar root = obj1.documentElement;\r\nvar paramnum = root.childNodes.length;\r\n\r\nfor(var i=0; i<paramnum; i++)\r\n{\r\n\tvar simfields = root.childNodes(i).childNodes(0);\r\n\tvar pc = simfields.childNodes(0).getAttribute(\"ParamCode\");pcode.push(pc);\r\n\tvar pn = simfields.childNodes(9).getAttribute(\"ParamName\");pname.push(pn);\r\n\tvar pd = simfields.childNodes(10).getAttribute(\"ParamDes\");pdescri.push(pd);\r\n\t\r\n}\r\ndocument.getElementById(rowID+\"1\").innerText = pname[0];\r\ndocument.getElementById(rowID+\"2\").innerText = pdescri[0];\r\nif(pname[0] == \"批号\" || pname[0] == \"业务类型\")\r\n{document.getElementById(rowID+\"3\").innerHTML = \"<input type='text' style='WIDTH: 200px' id=\\'\"+rowID.replace(/_id/g,\"_RefEdit\") +\"\\'>\";}\r\nelse if((pname[0]==\"部门\" || pname[0]==\"职员\")&&bizScenario==\"HR\")\r\n{\r\n    document.getElementById(rowID+\"3\").innerHTML = \"<input type='text' style='WIDTH: 200px;font-size:9pt;font-family:宋体;color:#000000;' readOnly value=\\'\"+pname[0]+\"\\' id=\\'\"+rowID.replace(/_id/g,\"_RefEdit\") +\"\\'>\";\r\n}\r\nelse\r\n{\r\n    document.getElementById(rowID+\"3\").innerHTML = RefControl(rowID.replace(/_id/g,\"_RefEdit\"));\r\n    RefControlInit(rowID.replace(/_id/g,\"_RefEdit\"),pname[0]);\r\n}\r\ndocument.getElementById(\"newrowid\").value = \"\";\r\n//===========add rows\r\nfor(var j=1; j<paramnum; j++)\r\n{\r\n\tvar oRow;\r\n\tvar oCell1,oCeel2,oCell3;\r\n\r\n\toRow = document.getElementById(tableID).insertRow();\r\n\toRow.style.fontSize = \"9pt\";\r\n\toRow.style.fontFamily = \"宋体\";\r\n\toCell1 = oRow.insertCell();\r\n\t\r\n\toCell1.innerText = pname[j];\r\n\toCell2 = oRow.insertCell();\r\n\toCell2.innerText = pdescri[j];\r\n\toCell3 = oRow.insertCell();\r\n\tif(pname[j] == \"批号\" || pname[j] == \"业务类型\")\r\n\t{\r\n\t    oCell3.innerHTML = \"<input type='text' style='WIDTH: 200px' id=\\'\"+rowID+j+\"n\" +\"\\'>\";\r\n\t}\r\n    else if((pname[j]==\"部门\" || pname[j]==\"职员\")&&bizScenario==\"HR\")\r\n{\r\n     oCell3.innerHTML = \"<input type='text' style='WIDTH: 200px;font-size:9pt;font-family:宋体;color:#000000;' readOnly value=\\'\"+pname[j]+\"\\' id=\\'\"+rowID+j+\"n\" +\"\\'>\";\r\n}\r\n\telse\r\n\t{\r\n\t    oCell3.innerHTML = RefControl(rowID+j+\"n\");\r\n\t    RefControlInit(rowID+j+\"n\",pname[j]);\r\n\t}\r\n\tdocument.getElementById(\"newrowid\").value +=rowID+j+\"n?\";\r\n\t\r\n}\r\n                         }\r\n</script>\r\n";
        }

        /// <summary>
        /// Emits ChangeRow1(xml, rowID), which relabels one row from the first parameter of a reply
        /// and rebuilds its control, as AddRows does for its first row.
        /// </summary>
        private string GenChangeRow1()
        {
            return "\r\n<script language=\"javascript\">\r\nfunction ChangeRow1(strXML,rowID)\r\n{\r\n    var obj1=new ActiveXObject(\"MSXML2.DOMDocument\");\r\nobj1.loadXML(strXML);\r\n\r\nvar root = obj1.documentElement;\r\nvar paramnum = root.childNodes.length;\r\n\r\n\r\nvar simfields = root.childNodes(0).childNodes(0);\r\n\t\r\nvar pname = simfields.childNodes(9).getAttribute(\"ParamName\");\r\nvar pdes = simfields.childNodes(10).getAttribute(\"ParamDes\");\r\ndocument.getElementById(rowID+\"1\").innerText = pname;\r\ndocument.getElementById(rowID+\"2\").innerText = pdes;\r\nif(pname == \"批号\" || pname == \"业务类型\")\r\n{document.getElementById(rowID+\"3\").innerHTML = \"<input type='text' style='WIDTH: 200px' id=\\'\"+rowID+\"_RefEdit\" +\"\\'>\";}\r\nelse\r\n{\r\n    document.getElementById(rowID+\"3\").innerHTML = RefControl(rowID.replace(/_id/g,\"_RefEdit\"));\r\n    RefControlInit(rowID.replace(/_id/g,\"_RefEdit\"),pname);\r\n}\r\n\r\n}\r\n</script>\r\n";
        }

        /// <summary>
        /// Emits ChangeRow3, which does the same for three rows given by code, reading exactly the
        /// first three parameters of the reply.
        /// </summary>
        private string GenChangeRow3()
        {
            return "\r\n<script language=\"javascript\">\r\nfunction ChangeRow3(strXML,rowID1,rowID2,rowID3)\r\n{\r\nvar pname = new Array();\r\nvar pdescri = new Array();\r\n\r\nvar obj1=new ActiveXObject(\"MSXML2.DOMDocument\");\r\nobj1.loadXML(strXML);\r\n\r\nvar root = obj1.documentElement;\r\nvar paramnum = root.childNodes.length;\r\n\r\nfor(var i=0; i<3; i++)\r\n{\r\n\tvar simfields = root.childNodes(i).childNodes(0);\r\n\tvar pn = simfields.childNodes(9).getAttribute(\"ParamName\");pname.push(pn);\r\n\tvar pd = simfields.childNodes(10).getAttribute(\"ParamDes\");pdescri.push(pd);\r\n\t\r\n}\r\n\r\ndocument.getElementById(rowID1+\"_id1\").innerText = pname[0];\r\ndocument.getElementById(rowID1+\"_id2\").innerText = pdescri[0];\r\nif(pname[0] == \"批号\" || pname[0] == \"业务类型\")\r\n{document.getElementById(rowID1+\"_id3\").innerHTML = \"<input type='text' style='WIDTH: 200px' id=\\'\"+rowID1+\"_RefEdit\" +\"\\'>\";}\r\nelse\r\n{\r\n    document.getElementById(rowID1+\"_id3\").innerHTML = RefControl(rowID1+\"_RefEdit\");\r\n    RefControlInit(rowID1+\"_RefEdit\",pname[0]);\r\n}\r\ndocument.getElementById(rowID2+\"_id1\").innerText = pname[1];\r\ndocument.getElementById(rowID2+\"_id2\").innerText = pdescri[1];\r\nif(pname[0] == \"批号\" || pname[0] == \"业务类型\")\r\n{document.getElementById(rowID2+\"_id3\").innerHTML = \"<input type='text' style='WIDTH: 200px' id=\\'\"+rowID2+\"_RefEdit\" +\"\\'>\";}\r\nelse\r\n{\r\n    document.getElementById(rowID2+\"_id3\").innerHTML = RefControl(rowID2+\"_RefEdit\");\r\n    RefControlInit(rowID2+\"_RefEdit\",pname[1]);\r\n}\r\ndocument.getElementById(rowID3+\"_id1\").innerText = pname[2];\r\ndocument.getElementById(rowID3+\"_id2\").innerText = pdescri[2];\r\nif(pname[2] == \"批号\" || pname[2] == \"业务类型\")\r\n{document.getElementById(rowID3+\"_id3\").innerHTML = \"<input type='text' style='WIDTH: 200px' id=\\'\"+rowID3+\"_RefEdit\" +\"\\'>\";}\r\nelse\r\n{\r\n    document.getElementById(rowID3+\"_id3\").innerHTML = RefControl(rowID3+\"_RefEdit\");\r\n    RefControlInit(rowID3+\"_RefEdit\",pname[2]);\r\n}\r\n\r\n\r\n}\r\n</script>\r\n\r\n";
        }

        /// <summary>
        /// Emits RefControl(id), which returns the reference control markup with RefType 1 for
        /// controls added at run time; it matches dealRef apart from RefType.
        /// </summary>
        private string GenRefControl()
        {
            return "\r\n<script language=\"javascript\">\r\nfunction RefControl(refTdID)\r\n{\r\n    var refeditString = \"<object classid=\\\"clsid:4FBF0EE6-29A7-4186-BFCA-A30B2C7C75FD\\\" id=\\\"\"+refTdID+\"\\\" width=\\\"\"+200+\"\\\" height=\\\"\"+20+\"\\\" style=\\\"FONT-SIZE: 9pt; COLOR: #000000; FONT-FAMILY: 宋体\\\">\";\r\n\trefeditString += \"<param name=\\\"_ExtentX\\\" value=\\\"7408\\\">\";\r\n\trefeditString += \"<param name=\\\"_ExtentY\\\" value=\\\"503\\\">\";\r\n\trefeditString += \"<param name=\\\"Alignment\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"Appearance\\\" value=\\\"1\\\">\";\r\n\trefeditString += \"<param name=\\\"BackColor\\\" value=\\\"16777215\\\">\";\r\n\trefeditString += \"<param name=\\\"BadStr\\\" value=\\\"&lt;&gt;'&quot;|&amp;,\\\">\";//\r\n\trefeditString += \"<param name=\\\"BadStrEx\\\" value>\";\r\n\trefeditString += \"<param name=\\\"BadStrException\\\" value\\\">\";\r\n\trefeditString += \"<param name=\\\"BorderStyle\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"BottomLine\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"DateFormatStr\\\" value=\\\"YYYY-MM-DD\\\">\";\r\n\trefeditString += \"<param name=\\\"Enabled\\\" value=\\\"1\\\">\";\r\n\trefeditString += \"<param name=\\\"EstopPaste\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"ForeColor\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"Locked\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"MaxLength\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"MaxLengthInBytes\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"MultiLine\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"NumPoint\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"OkCancel\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"PasswordChar\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"Reserved\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"ScrollBars\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"SelLength\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"SelStart\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"SelText\\\" value>\";\r\n\trefeditString += \"<param name=\\\"DisplayText\\\" value>\";\r\n\trefeditString += \"<param name=\\\"UTooltipText\\\" value>\";\r\n\trefeditString += \"<param name=\\\"RefType\\\" value=\\\"1\\\">\";\r\n\trefeditString += \"<param name=\\\"Text\\\" value>\";\r\n\trefeditString += \"<param name=\\\"Valid\\\" value=\\\"1\\\">\";\r\n\trefeditString += \"<param name=\\\"AutoHideCmd\\\" value=\\\"0\\\">\";\r\n\trefeditString += \"<param name=\\\"AutoDisplayText\\\" value=\\\"1\\\">\";\r\n\trefeditString += \"</object>\";\r\n\t\r\n\treturn refeditString;\r\n}\r\n</script>\r\n\r\n";
        }

        /// <summary>
        /// Emits RefControlInit(id, kindName), which initialises a reference control by the display
        /// name of its kind, e.g. 客户 uses Customer_AA. 产品 and 产品/存货 share one id, as do 项目 and
        /// 项目分类. Names match only exactly, including the trailing space in two of the case labels,
        /// and an unknown name leaves the control uninitialised.
        /// </summary>
        private string GenerateRefControlInit()
        {
            string script = "";
            script += "<script language=javascript>";
            script += "function RefControlInit(rowid,refid){";
            script += "switch(refid){\r\n                            case \"客户\": InitRefEdit(rowid,\"Customer_AA\",\"\");break;\r\ncase \"客户分类\": InitRefEdit(rowid,\"CustomerClass_AA\",\"\");break;\r\ncase \"供应商\": InitRefEdit(rowid,\"Vendor_AA\",\"\");break;\r\ncase \"供应商分类\": InitRefEdit(rowid,\"VendorClass_AA\",\"\");break;\r\ncase \"产品\":\r\ncase \"产品/存货\": InitRefEdit(rowid,\"Inventory_AA\",\"\");break;\r\ncase \"产品/存货分类\": InitRefEdit(rowid,\"InventoryClass_AA\",\"\");break;\r\ncase \"部门\": InitRefEdit(rowid,\"Department_AA\",\"\");break;\r\ncase \"职员\": InitRefEdit(rowid,\"Person_AA\",\"\");break;\r\ncase \"项目\": InitRefEdit(rowid,\"Fitemss97Sub_PM\",\"\");break;\r\ncase \"项目分类\": InitRefEdit(rowid,\"Fitemss97Sub_PM\",\"\");break;\r\ncase \"地区分类\": InitRefEdit(rowid,\"DistrictClass_AA\",\"\");break;\r\ncase \"仓库\": InitRefEdit(rowid,\"Warehouse_AA\",\"\");break;\r\ncase \"采购类型\": InitRefEdit(rowid,\"PurchaseType_AA\",\"\");break;\r\ncase \"销售类型 \": InitRefEdit(rowid,\"SaleType_AA\",\"\");break;\r\ncase \"业务类型 \": InitRefEdit(rowid,\"SaleType_AA\",\"\");break;\r\ncase \"结算方式\": InitRefEdit(rowid,\"SettleStyle_AA\",\"\");break;\r\ncase \"成本对象\": InitRefEdit(rowid,\"CaQ_StanC_CA\",\"\");break;\r\ncase \"收发类型\": InitRefEdit(rowid,\"Rd_Style_AA\",\"\");break;\r\n\r\n";
            script += "}";
            script += "}";
            script += "</script>";
            return script;
        }

        /// <summary>
        /// Emits &lt;code&gt;_dealFSZUp, bound by window_onload to the upstream's blur. Empty keys
        /// only remove the dynamic rows. Any other keys always query the host, without the FSZ_keys
        /// check that _dealFSZ makes, and rebuild the rows from this row; an empty reply shows a
        /// message, clears the upstream and removes the rows.
        /// </summary>
        private string GenerateFSZ4Up(string pcode, ChildConns aChildConn)
        {
            string script = "";
            string upParam = aChildConn.UpParam;
            string upRef = upParam.Replace(".", "").ToLower() + "_RefEdit";
            string refEdit = pcode + "_RefEdit";
            script += "<script language=\"javascript\">";
            script = script + "function " + pcode + "_dealFSZUp(){";
            script = script + "var keys = document.getElementById(\"" + upRef + "\").DisplayText;";
            script = script + "if (keys==null||keys==\"\") { keys=document.getElementById(\"" + upRef + "\").value;}";
            script += "if(keys == \"\"){";
            script = script + "DelRows(\"paramList\",\"" + refEdit + "\");";
            script += "}";
            script += "if(keys != \"\"){";
            script = script + "var paramlist = GetFSZHandler(\"" + upParam + "\", keys);";
            script += "if(paramlist != \"\"){";
            script = script + "var rowid = \"" + pcode + "_id\";";
            script = script + "DelRows(\"paramList\",\"" + refEdit + "\");";
            script = script + "AddRows(\"paramList\",rowid,paramlist,\"" + bizScenario + "\");";
            script += "document.getElementById(\"FSZ_keys\").value = keys;}";
            script += "else{";
            script += "MsgAlert(\"没有您要找的方式字,或者您输入的方式字中有错误的！\\n客户:k  客户分类:k%  供应商:g  供应商分类:g%\\n产品:c  产品分类:c%  部门:b  人员:r  项目 :x\\n项目分类:x%  地区分类:d%  仓库:w  采购类型:p\\n销售类型:s  业务类型:y  结算方式:j  收发类型:l\\n 详见帮助\");";
            script = script + "document.getElementById(\"" + upRef + "\").DisplayText = \"\";";
            script = script + "document.getElementById(\"" + upRef + "\").Text = \"\";";
            script = script + "DelRows(\"paramList\",\"" + refEdit + "\");";
            script = script + "document.getElementById(\"" + upRef + "\").focus();}}";
            script += "}</script>";
            return script;
        }

        /// <summary>
        /// Emits VBScript MsgAlert(text), the message function every generated script uses, showing
        /// a MsgBox whose title is the given string, here the function id.
        /// </summary>
        private string GenerateMessageBox(string title)
        {
            string script = "";
            script += "<script language=vbscript>\n";
            script += "\t<!--\n";
            script += "\tfunction MsgAlert(info)\n";
            script = script + "\tMsgBox info,,\"" + title + "\"\n";
            script += "\tend function\n";
            script += "\t//-->\n";
            script += "\t</script>";
            return script;
        }

        /// <summary>
        /// Called by backto2 through document.MainForm; the dialog's caller reads funcresult after
        /// the form closes.
        /// </summary>
        public void Confirm(string result)
        {
            funcresult = result;
            Close();
        }

        /// <summary>
        /// Called by tuichu; funcresult keeps whatever it held, null unless Confirm ran.
        /// </summary>
        public void Cancel()
        {
            Close();
        }

        /// <summary>
        /// Opens the help file under the install path held in the default value of a local-machine
        /// registry key; when the key is absent a message says help is not installed.
        /// </summary>
        public void HelpCHM()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\UFSOFT\\WF\\V8.700\\INSTALL\\CURRENTINSTPATH");
            if (key != null)
            {
                string installPath = (string)key.GetValue("");
                Help.ShowHelp(axWebBrowser1, installPath + "\\Help\\UFSvr_zh-CN.chm");
                return;
            }
            MessageBox.Show("您没有安装帮助文件", "帮助", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Host end of GetFSZHandler: parses the request, takes the method name and one or two
        /// value attributes from the param children, and calls the service method with the session
        /// first. paramnumber "1" selects one argument; any other value reads two. Call failures
        /// come back as "", while malformed XML throws into the page script.
        /// </summary>
        public string CallService(string xmlString)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xmlString);
            object result;
            XmlElement method = document.DocumentElement["method"];
            string methodName = method.GetAttribute("methodname");
            if (method.GetAttribute("paramnumber") == "1")
            {
                string param = method.ChildNodes[0].Attributes["value"].Value;
                // The session-typed first argument selects the typed overloads below rather than
                // the params overload.
                result = InvokeMethod(aSession, methodName, param);
            }
            else
            {
                string param1 = method.ChildNodes[0].Attributes["value"].Value;
                string param2 = method.ChildNodes[1].Attributes["value"].Value;
                result = InvokeMethod(aSession, methodName, param1, param2);
            }
            return (string)result;
        }

        /// <summary>
        /// Calls a one-argument service method with the session prepended. Exceptions from
        /// GetMethod lookups that return null and from the invocation are caught inside the try and
        /// return ""; a type that cannot be resolved makes GetMethod throw outside it.
        /// </summary>
        private object InvokeMethod(IU8DSSSession aSession, string methodName, string param)
        {
            Type serviceType = Type.GetType("UFSoft.U8.Function.XMLService.WebFunctionService, UFSoft.U8.Function.XMLService, Version=1.0.0.0, Culture=neutral, PublicKeyToken=1a6e7b51d591592c");
            MethodInfo method = serviceType.GetMethod(methodName);
            try
            {
                return method.Invoke(null, new object[] { aSession, param });
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Same as the single-argument overload, passing two strings after the session.
        /// </summary>
        private object InvokeMethod(IU8DSSSession aSession, string methodName, string param1, string param2)
        {
            Type serviceType = Type.GetType("UFSoft.U8.Function.XMLService.WebFunctionService, UFSoft.U8.Function.XMLService, Version=1.0.0.0, Culture=neutral, PublicKeyToken=1a6e7b51d591592c");
            MethodInfo method = serviceType.GetMethod(methodName);
            try
            {
                return method.Invoke(null, new object[] { aSession, param1, param2 });
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Host end of GetChildValue. It reads assembly, class, method, the param values and needdb
        /// from the request, wraps the values as
        /// &lt;root&gt;&lt;parm1&gt;…&lt;/parm1&gt;&lt;parm2&gt;…&lt;/parm2&gt;&lt;/root&gt;, and
        /// calls the named static method. needdb "1" passes a database connection string first and
        /// the XML second; anything else passes only the XML.
        /// </summary>
        public string CallParamService(string xmlString)
        {
            XmlDocument request = new XmlDocument();
            request.XmlResolver = null;
            request.LoadXml(xmlString);
            object result;
            XmlElement assemblyElement = request.DocumentElement["assembly"];
            string assemblyName = assemblyElement.GetAttribute("assemblyname");
            string className = assemblyElement.GetAttribute("classname");
            string methodName = request.DocumentElement["method"].GetAttribute("methodname");
            XmlElement paramsElement = request.DocumentElement["params"];
            int paramCount = paramsElement.ChildNodes.Count;
            string needDb = request.DocumentElement["isneeddb"].GetAttribute("needdb");

            XmlDocument paramDocument = new XmlDocument();
            XmlElement root = paramDocument.CreateElement("root");
            paramDocument.AppendChild(root);
            for (int i = 0; i < paramCount; i++)
            {
                // Each param's first attribute, paramname, holds the value; values "001" and "A"
                // give <root><parm1>001</parm1><parm2>A</parm2></root>.
                string value = paramsElement.ChildNodes[i].Attributes[0].Value;
                XmlElement parm = paramDocument.CreateElement("parm" + (i + 1).ToString());
                parm.InnerText = value;
                root.AppendChild(parm);
            }
            string paramXml = paramDocument.OuterXml;

            U8Login._clsLogin login = (U8Login._clsLogin)objLogin;
            string server = login.cServer.ToString();
            string accountId = login.cAcc_Id;
            string year = login.cIYear;
            string password = aSession.GetDWInfo().DWPassword;
            // The database name joins the login's account id and year, so account 001 and year Y
            // give UFDATA_001_Y; the server comes from the login and the password from the
            // session's DW info.
            string connectionString = "server=" + server + ";database=UFDATA_" + accountId + "_" + year + ";uid=sa;password=" + password;
            if (needDb == "1")
            {
                // The last argument tells InvokeMethod how many entries of the array to pass; the
                // one-argument path ignores the second entry.
                result = InvokeMethod(assemblyName, className, methodName, new string[] { connectionString, paramXml }, 2);
            }
            else
            {
                result = InvokeMethod(assemblyName, className, methodName, new string[] { paramXml, null }, 1);
            }
            return (string)result;
        }

        /// <summary>
        /// Loads an assembly from the install directory and calls a static method of a class in it.
        /// The namespace is the assembly's file name without extension, so "\Bin\Foo.Bar.dll" gives
        /// type Foo.Bar.&lt;className&gt;. The registry read and the load sit outside the try, so a
        /// missing key or file throws to the caller; failures of the lookup or call return "".
        /// </summary>
        private object InvokeMethod(string assemblyName, string className, string methodName, string[] paramsList, int paramNum)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\UFSOFT\\WF\\V8.700\\INSTALL\\CURRENTINSTPATH");
            string installPath = (string)key.GetValue("");
            key.Close();
            // The install path and assembly name are concatenated directly, so the name has to
            // supply its own leading separator.
            Assembly assembly = Assembly.LoadFile(installPath + assemblyName);
            string typeNamespace = assemblyName.Substring(assemblyName.LastIndexOf("\\") + 1);
            typeNamespace = typeNamespace.Substring(0, typeNamespace.LastIndexOf("."));
            Type type = assembly.GetType(typeNamespace + "." + className);
            try
            {
                MethodInfo method = type.GetMethod(methodName);
                if (paramNum == 2)
                {
                    return method.Invoke(null, new object[] { paramsList[0], paramsList[1] });
                }
                return method.Invoke(null, new object[] { paramsList[0] });
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Registry settings are adjusted before the page is built so that the page's ActiveX
        /// controls start under them; InitForm runs whatever ModifyTheSecurity returns, even after
        /// it has called Close.
        /// </summary>
        private void FunctionWizard3_Load(object sender, EventArgs e)
        {
            ModifyTheSecurity();
            InitForm();
        }

        /// <summary>
        /// Disposes the browser, then writes back the saved value of zone 2 setting 1201 when
        /// ModifyTheSecurity changed it; when the value had been missing, the 3 it substituted is
        /// what gets written back.
        /// </summary>
        private void FunctionWizard3_FormClosed(object sender, FormClosedEventArgs e)
        {
            axWebBrowser1.Dispose();
            if (trustedActiveX != null)
            {
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\2", "1201", trustedActiveX, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Adjusts two per-user Internet Settings values the page depends on, and returns false
        /// when either cannot be written, after showing instructions and closing the form. First,
        /// about:blank is mapped to zone 2 when it has no mapping; an existing mapping is left
        /// alone. Second, setting 1201 of zone 2 is set to 0 unless already 0, and its old value is
        /// kept for FormClosed.
        /// </summary>
        private bool ModifyTheSecurity()
        {
            bool result = true;
            object value;
            try
            {
                value = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains\\blank", "about", null);
            }
            catch
            {
                value = null;
            }
            // Only a missing or unreadable mapping is written; any existing value, whatever zone
            // it names, is kept.
            if (value == null)
            {
                try
                {
                    Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains\\blank", "about", 2, RegistryValueKind.DWord);
                }
                catch
                {
                    MessageBox.Show("请您手工将“about:blank”加入你的Internet Explorer的“受信任的站点”中，下面的界面才能正常使用。\n\n方法是：控制面板->Internet选项->安全->受信任的站点->站点(&S)...添加about:blank 。\n\n出现此提示的原因是您的计算机禁止U8自动添加此设置。比如在注册表的权限设置中禁止修改，或者防病毒软件禁止修改。如果您手工仍然无法添加，请咨询技术人员。\n\n下面的界面仍然会出现，但是会可能会出现一些错误提示。");
                    Close();
                    result = false;
                }
            }
            try
            {
                value = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\2", "1201", null);
            }
            catch
            {
                // An unreadable value is treated as 3, and so is a missing one below, so both
                // cases end with the setting written as 0.
                value = 3;
            }
            if (value == null)
            {
                value = 3;
            }
            // The cast assumes the value is stored as a DWORD; any other stored type throws
            // InvalidCastException here.
            if ((int)value != 0)
            {
                try
                {
                    Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\2", "1201", 0, RegistryValueKind.DWord);
                    // The old value is saved only after a successful write, so FormClosed restores
                    // only what was actually changed.
                    trustedActiveX = value;
                }
                catch
                {
                    MessageBox.Show("请您手工将你的Internet Explorer的“受信任的站点”的安全设置放开。\n\n方法是：控制面板->Internet选项->安全->受信任的站点->自定义级别->对没有标记为安全的ActiveX控件进行初始化和脚本运行 。\n\n出现此提示的原因是您的计算机禁止U8自动添加此设置。比如在注册表的权限设置中禁止修改，或者防病毒软件禁止修改。如果您手工仍然无法添加，请咨询技术人员。\n\n下面的界面仍然会出现，但是会可能会出现一些错误提示。");
                    Close();
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// One parameter as read by DealXML. Every flag is kept as a string and compared with the
        /// literals "true", "false" or "null", so spelling and case in the reply matter. The nested
        /// objects start non-null, which lets DealXML assign into Parents.PFun and the Children
        /// lists directly.
        /// </summary>
        public class Parameter
        {
            private string paramCode;
            private string paramName;
            private string paramDes;
            /// <summary>
            /// Order is text: GenerateTable and PreProcess parse it as an integer, while GenWinLoad
            /// compares it as a string with "1" to "n".
            /// </summary>
            private string order;
            private string aArray;
            private string dataType;
            private string optional;
            private string repeatable;
            /// <summary>
            /// The string "null", not a C# null, marks a parameter without a default.
            /// </summary>
            private string pDefault;
            private string hasOption;
            private string edit;
            /// <summary>
            /// Only the exact text "true" enables the critic checkbox and its scripts.
            /// </summary>
            private string usecritic;
            private ParamParent parents = new ParamParent();
            /// <summary>
            /// Starts as a RefType with empty strings, so the RefID != "" checks fail until DealXML
            /// replaces it.
            /// </summary>
            private RefType refType = new RefType();
            private ParamChild children = new ParamChild();

            public string ParamCode
            {
                get { return paramCode; }
                set { paramCode = value; }
            }

            public string ParamName
            {
                get { return paramName; }
                set { paramName = value; }
            }

            public string ParamDes
            {
                get { return paramDes; }
                set { paramDes = value; }
            }

            public string Order
            {
                get { return order; }
                set { order = value; }
            }

            public string AArray
            {
                get { return aArray; }
                set { aArray = value; }
            }

            public string DataType
            {
                get { return dataType; }
                set { dataType = value; }
            }

            public string Optional
            {
                get { return optional; }
                set { optional = value; }
            }

            public string Repeatable
            {
                get { return repeatable; }
                set { repeatable = value; }
            }

            public string PDefault
            {
                get { return pDefault; }
                set { pDefault = value; }
            }

            public string HasOption
            {
                get { return hasOption; }
                set { hasOption = value; }
            }

            public string Edit
            {
                get { return edit; }
                set { edit = value; }
            }

            public string UseCritic
            {
                get { return usecritic; }
                set { usecritic = value; }
            }

            public ParamParent Parents
            {
                get { return parents; }
                set { parents = value; }
            }

            public RefType Reftype
            {
                get { return refType; }
                set { refType = value; }
            }

            public ParamChild Children
            {
                get { return children; }
                set { children = value; }
            }
        }

        /// <summary>
        /// Holds the parent function and business type read from the second node of a parameter;
        /// both parts start non-null.
        /// </summary>
        public class ParamParent
        {
            private parentFunction pFun = new parentFunction();
            private parentParamBizType pBizType = new parentParamBizType();

            public parentFunction PFun
            {
                get { return pFun; }
                set { pFun = value; }
            }

            public parentParamBizType PBizType
            {
                get { return pBizType; }
                set { pBizType = value; }
            }
        }

        /// <summary>
        /// FunType is fixed at "Function" and has no setter; DealXML only sets the name and alias.
        /// </summary>
        public class parentFunction
        {
            private string funtype = "Function";
            private string funname = "";
            private string funalia = "";

            public string FunType
            {
                get { return funtype; }
            }

            public string FunName
            {
                get { return funname; }
                set { funname = value; }
            }

            public string FunAlia
            {
                get { return funalia; }
                set { funalia = value; }
            }
        }

        /// <summary>
        /// ParamType is fixed at "ParamBizType" and has no setter; DealXML only sets TypeName.
        /// </summary>
        public class parentParamBizType
        {
            private string paramtype = "ParamBizType";
            private string typename = "";

            public string ParamType
            {
                get { return paramtype; }
            }

            public string TypeName
            {
                get { return typename; }
                set { typename = value; }
            }
        }

        /// <summary>
        /// Reference data of a parameter; the fields default to "" so that an unset reference reads
        /// as no reference in the RefID and SXml tests.
        /// </summary>
        public class RefType
        {
            private string refID = "";
            private string refname = "";
            private string sXml = "";

            public string RefID
            {
                get { return refID; }
                set { refID = value; }
            }

            public string RefName
            {
                get { return refname; }
                set { refname = value; }
            }

            public string SXml
            {
                get { return sXml; }
                set { sXml = value; }
            }
        }

        /// <summary>
        /// Three lists filled by DealXML: ChildOptions, ChildConns (upstream) and ChildConnsDown
        /// (downstream). They are non-generic ArrayLists, so readers cast each item or type the
        /// foreach variable.
        /// </summary>
        public class ParamChild
        {
            private ArrayList chOption = new ArrayList();
            private ArrayList chConn = new ArrayList();
            private ArrayList chConnDown = new ArrayList();

            public ArrayList ChOption
            {
                get { return chOption; }
                set { chOption = value; }
            }

            public ArrayList ChConn
            {
                get { return chConn; }
                set { chConn = value; }
            }

            public ArrayList ChConnDown
            {
                get { return chConnDown; }
                set { chConnDown = value; }
            }
        }

        /// <summary>
        /// Optionorder is a 1-based string used to sort the options; Optionvalue is the raw option
        /// text that GenWinLoad maps to a display text and a value.
        /// </summary>
        public class ChildOptions
        {
            private string optionorder;
            private string optionvalue;

            public string Optionorder
            {
                get { return optionorder; }
                set { optionorder = value; }
            }

            public string Optionvalue
            {
                get { return optionvalue; }
                set { optionvalue = value; }
            }
        }

        /// <summary>
        /// UpParam is the code of the parameter depended on, with its dots; the generators strip
        /// the dots and lowercase it to find its controls. ConnTypeHandler is the keyword they
        /// switch on, and Parammemo carries the XML read by GetConnectionInfo or GetFilterInfo.
        /// </summary>
        public class ChildConns
        {
            private string upparam;
            private string parammemo;
            private string conntypehandler;
            private string connmemo;

            public string UpParam
            {
                get { return upparam; }
                set { upparam = value; }
            }

            public string Parammemo
            {
                get { return parammemo; }
                set { parammemo = value; }
            }

            public string ConnTypeHandler
            {
                get { return conntypehandler; }
                set { conntypehandler = value; }
            }

            public string Connmemo
            {
                get { return connmemo; }
                set { connmemo = value; }
            }
        }

        /// <summary>
        /// Counterpart of ChildConns for dependents: Downstream is the dependent's code, and
        /// ConnTypeHandler the keyword GenWinLoad and GenWinScript switch on.
        /// </summary>
        public class ChildConnsDown
        {
            private string downstream;
            private string parammemo;
            private string conntypehandler;
            private string connmemo;

            public string Downstream
            {
                get { return downstream; }
                set { downstream = value; }
            }

            public string Parammemo
            {
                get { return parammemo; }
                set { parammemo = value; }
            }

            public string ConnTypeHandler
            {
                get { return conntypehandler; }
                set { conntypehandler = value; }
            }

            public string Connmemo
            {
                get { return connmemo; }
                set { connmemo = value; }
            }
        }
    }
}
