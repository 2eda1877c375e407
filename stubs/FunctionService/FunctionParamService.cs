// Stand-in for the host's parameter services over the account database: the child values as FillContent reads them, built from what the wizard hands over.
using System.Xml;

namespace UFSoft.U8.Function.XMLService
{
    public class FunctionParamService
    {
        public static string GetChildren(string paramXml)
        {
            return Answer("", paramXml);
        }

        public static string GetAccountChildren(string connectionString, string paramXml)
        {
            return Answer(connectionString, paramXml);
        }

        private static string Answer(string connectionString, string paramXml)
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml(paramXml);
            XmlElement parents = request.DocumentElement;
            XmlDocument document = new XmlDocument();
            XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("root"));
            root.AppendChild(document.CreateElement("key"));
            string first = parents.HasChildNodes ? parents.FirstChild.InnerText : "";
            root.AppendChild(Row(document, "default", first, first));
            XmlElement list = (XmlElement)root.AppendChild(document.CreateElement("list"));
            if (connectionString != "")
            {
                list.AppendChild(Row(document, "row", "connection", connectionString));
            }
            foreach (XmlElement parent in parents.ChildNodes)
            {
                list.AppendChild(Row(document, "row", parent.Name, parent.InnerText));
            }
            root.AppendChild(document.CreateElement("readonly"));
            root.AppendChild(document.CreateElement("useref")).InnerText = "false";
            root.AppendChild(document.CreateElement("refID"));
            return document.OuterXml;
        }

        private static XmlElement Row(XmlDocument document, string name, string code, string text)
        {
            XmlElement row = document.CreateElement(name);
            row.AppendChild(document.CreateElement("code")).InnerText = code;
            row.AppendChild(document.CreateElement("name")).InnerText = text;
            return row;
        }
    }
}
