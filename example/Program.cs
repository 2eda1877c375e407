/*
 * Fills a login object with fixed server, password, account and year values, calls GetResult once
 * and prints its return value and the ref result.
 */
using System;
using FunctionReference;

namespace Example
{
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            U8Login.clsLogin login = new U8Login.clsLogin();
            login.dbServerName = "localhost";
            login.cServer = "localhost";
            login.SysPassword = "secret";
            login.cAcc_Id = "001";
            login.cIYear = "2026";
            string result = "";
            // args[2] goes first, then args[0] and args[1]; fewer than three command-line
            // arguments throws IndexOutOfRangeException.
            string returned = new FunctionRef().GetResult(login, ref result, args[2], args[0], args[1]);
            Console.WriteLine("returned: " + returned);
            Console.WriteLine("result: " + result);
        }
    }
}
