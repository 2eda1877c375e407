// Replacement for the host's server-side function service: parameter definitions from functions.xml and the 方式字 rows, in the XML that the wizard reads.
using System.Collections;
using System.IO;
using System.Xml;
using UFSoft.U8.BPM.Common;

namespace UFSoft.U8.Function.XMLService
{
    public class WebFunctionService
    {
        private static string[] fieldNames = new string[] { "ParamCode", "Order", "AArray", "DataType", "Optional", "Repeatable", "PDefault", "HasOption", "Edit", "ParamName", "ParamDes", "UseCritic" };
        private static string[] fieldDefaults = new string[] { "", "", "false", "1", "true", "false", "null", "false", "true", "", "", "false" };
        private static Hashtable keyNames = new Hashtable
        {
            { "k", "客户" }, { "k%", "客户分类" }, { "g", "供应商" }, { "g%", "供应商分类" }, { "c", "产品" }, { "c%", "产品/存货分类" },
            { "b", "部门" }, { "r", "职员" }, { "x", "项目" }, { "x%", "项目分类" }, { "d%", "地区分类" }, { "w", "仓库" },
            { "p", "采购类型" }, { "s", "销售类型" }, { "y", "业务类型" }, { "j", "结算方式" }, { "l", "收发类型" }
        };

        public static string GetFunctionParameters(IU8DSSSession session, string funcID, string bizScenario)
        {
            XmlDocument data = new XmlDocument();
            data.Load(Path.Combine(Path.GetDirectoryName(typeof(WebFunctionService).Assembly.Location), "functions.xml"));
            foreach (XmlElement function in data.DocumentElement.ChildNodes)
            {
                if (function.GetAttribute("id") == funcID && function.GetAttribute("scenario") == bizScenario)
                {
                    return Build(function);
                }
            }
            return "";
        }

        public static string GetFSZHandler(IU8DSSSession session, string funParamID, string keys)
        {
            XmlElement function = new XmlDocument().CreateElement("function");
            function.SetAttribute("name", "方式字");
            for (int i = 0; i < keys.Length; i++)
            {
                string key = keys.Substring(i, 1);
                if (i + 1 < keys.Length && keys[i + 1] == '%')
                {
                    key += "%";
                    i++;
                }
                if (!keyNames.ContainsKey(key))
                {
                    return "";
                }
                XmlElement param = (XmlElement)function.AppendChild(function.OwnerDocument.CreateElement("param"));
                param.SetAttribute("ParamCode", funParamID + "." + function.ChildNodes.Count.ToString());
                param.SetAttribute("Order", function.ChildNodes.Count.ToString());
                param.SetAttribute("ParamName", (string)keyNames[key]);
            }
            return Build(function);
        }

        private static string Build(XmlElement function)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = Add(document, "root");
            foreach (XmlElement definition in function.ChildNodes)
            {
                XmlElement param = Add(root, "param");
                XmlElement fields = Add(param, "fields");
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    string value = definition.HasAttribute(fieldNames[i]) ? definition.GetAttribute(fieldNames[i]) : fieldDefaults[i];
                    if (fieldNames[i] == "HasOption" && definition["option"] != null)
                    {
                        value = "true";
                    }
                    if (fieldNames[i] == "ParamDes" && value == "")
                    {
                        value = definition.GetAttribute("ParamName");
                    }
                    Add(fields, fieldNames[i]).SetAttribute(fieldNames[i], value);
                }
                XmlElement parents = Add(param, "parents");
                XmlElement parentFunction = Add(parents, "PFun");
                parentFunction.SetAttribute("FunType", "Function");
                parentFunction.SetAttribute("FunName", function.GetAttribute("name"));
                parentFunction.SetAttribute("FunAlia", function.GetAttribute("name"));
                XmlElement bizType = Add(parents, "PBizType");
                bizType.SetAttribute("ParamType", "ParamBizType");
                bizType.SetAttribute("TypeName", function.GetAttribute("scenario"));
                Copy(definition, Add(param, "ref"), "RefID", "RefName", "SXml");
                XmlElement children = Add(param, "children");
                XmlElement options = Add(children, "options");
                XmlElement ups = Add(children, "ups");
                XmlElement downs = Add(children, "downs");
                foreach (XmlElement child in definition.ChildNodes)
                {
                    if (child.Name == "option")
                    {
                        XmlElement option = Add(options, "option");
                        option.SetAttribute("Optionorder", options.ChildNodes.Count.ToString());
                        option.SetAttribute("Optionvalue", child.InnerText);
                    }
                    else if (child.Name == "up")
                    {
                        Copy(child, Add(ups, "up"), "UpParam", "Parammemo", "ConnTypeHandler", "Connmemo");
                    }
                    else
                    {
                        Copy(child, Add(downs, "down"), "Downstream", "Parammemo", "ConnTypeHandler", "Connmemo");
                    }
                }
            }
            return root.HasChildNodes ? document.OuterXml : "";
        }

        private static XmlElement Add(XmlNode parent, string name)
        {
            XmlDocument document = parent as XmlDocument ?? parent.OwnerDocument;
            return (XmlElement)parent.AppendChild(document.CreateElement(name));
        }

        private static void Copy(XmlElement from, XmlElement to, params string[] names)
        {
            foreach (string name in names)
            {
                to.SetAttribute(name, from.GetAttribute(name));
            }
        }
    }
}
