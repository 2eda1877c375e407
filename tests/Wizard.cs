/*
 * Test helpers build a FunctionWizard3 from a fixed local login and session, then reach its
 * non-public methods and fields by reflection so tests can drive page and script generation
 * directly. Page fetches a function's parameter XML, processes it with DealXML and renders it with
 * GenerateHTML. Script builds its parameters from Param, Up, Down and Option and passes them to
 * the load and script generators. CloseMessageBoxes records and closes message-box forms so
 * generation does not stall a test, and the assembly attribute makes tests run one at a time.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using FunctionReference;
using UFSoft.U8.BPM.Common;
using UFSoft.U8.Function.Facade;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FunctionReference.Tests
{
    public class Wizard
    {
        public const string InstallKey = "SOFTWARE\\UFSOFT\\WF\\V8.700\\INSTALL\\CURRENTINSTPATH";

        public static U8Login.clsLogin Login()
        {
            U8Login.clsLogin login = new U8Login.clsLogin();
            login.dbServerName = "localhost";
            login.cServer = "dbhost";
            login.SysPassword = "secret";
            login.cAcc_Id = "001";
            login.cIYear = "2026";
            return login;
        }

        public static FunctionWizard3 Create(string funcID, string bizScenario)
        {
            U8Login.clsLogin login = Login();
            IU8DSSSession session = LoginService.CreateSession(login.dbServerName, "UFSystem", "sa", login.SysPassword, "zh-CN");
            return new FunctionWizard3(login, session, funcID, "", bizScenario);
        }

        /// <summary>
        /// Matches on name and argument count only and invokes the first non-public method found,
        /// so same-arity overloads are not told apart and public methods are never reached; a lone
        /// object[] argument is expanded by params into the argument list, which is why Page wraps
        /// it with a leading string.
        /// </summary>
        public static object Call(object wizard, string name, params object[] args)
        {
            foreach (MethodInfo method in typeof(FunctionWizard3).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
            {
                if (method.Name == name && method.GetParameters().Length == args.Length)
                {
                    return method.Invoke(wizard, args);
                }
            }
            throw new MissingMethodException(name);
        }

        public static object Field(object wizard, string name)
        {
            // Only non-public instance fields are searched; an unknown name gives a null
            // FieldInfo, and GetValue then throws NullReferenceException.
            return typeof(FunctionWizard3).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
        }

        public static string Page(string funcID)
        {
            FunctionWizard3 wizard = Create(funcID, "GL");
            // The wizard's own session field is passed back into InvokeMethod, with the same "GL"
            // scenario the wizard was created with.
            string xml = (string)Call(wizard, "InvokeMethod", "GetFunctionParameters", new object[] { Field(wizard, "aSession"), funcID, "GL" });
            return (string)Call(wizard, "GenerateHTML", Call(wizard, "DealXML", xml));
        }

        /// <summary>
        /// A Windows Forms timer ticks every 200 ms only while the creating thread pumps messages;
        /// the caller must stop or dispose the returned timer.
        /// </summary>
        public static Timer CloseMessageBoxes(ArrayList messages, ArrayList forms)
        {
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // Iterates a copy because Close removes the form from OpenForms during the loop.
                foreach (Form form in new ArrayList(Application.OpenForms))
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    // Forms without a msgbox_text field are added on every tick, so one open form
                    // can appear in the list many times.
                    if (text == null)
                    {
                        forms.Add(form);
                        continue;
                    }
                    messages.Add(form.Text + ": " + text.GetValue(form));
                    form.Close();
                }
            };
            timer.Start();
            return timer;
        }

        public static FunctionWizard3.Parameter Param(string code, int order)
        {
            FunctionWizard3.Parameter param = new FunctionWizard3.Parameter();
            param.ParamCode = code;
            // Order is stored as text, so 3 becomes "3".
            param.Order = order.ToString();
            param.ParamName = code;
            param.ParamDes = code;
            param.DataType = "1";
            param.Optional = "true";
            param.Repeatable = "false";
            param.PDefault = "null";
            param.HasOption = "false";
            param.Edit = "true";
            param.UseCritic = "false";
            return param;
        }

        public static void Up(FunctionWizard3.Parameter param, string handler, string upParam, string memo)
        {
            FunctionWizard3.ChildConns conn = new FunctionWizard3.ChildConns();
            conn.ConnTypeHandler = handler;
            conn.UpParam = upParam;
            conn.Parammemo = memo;
            param.Children.ChConn.Add(conn);
        }

        public static void Down(FunctionWizard3.Parameter param, string handler, string downstream)
        {
            FunctionWizard3.ChildConnsDown down = new FunctionWizard3.ChildConnsDown();
            down.ConnTypeHandler = handler;
            down.Downstream = downstream;
            param.Children.ChConnDown.Add(down);
        }

        public static void Option(FunctionWizard3.Parameter param, int order, string value)
        {
            FunctionWizard3.ChildOptions option = new FunctionWizard3.ChildOptions();
            option.Optionorder = order.ToString();
            option.Optionvalue = value;
            param.Children.ChOption.Add(option);
            // Adding an option overrides the "false" that Param sets.
            param.HasOption = "true";
        }

        public static string Script(string bizScenario, params FunctionWizard3.Parameter[] parameters)
        {
            FunctionWizard3 wizard = Create("F", bizScenario);
            ArrayList list = new ArrayList(parameters);
            // Load code comes first, then script code, concatenated into one string.
            return (string)Call(wizard, "GenWinLoad", list) + (string)Call(wizard, "GenWinScript", list);
        }
    }
}
