// Stand-in for the AutoCAD host: a drawing window, NETLOAD of the plug-in named by the argument,
// and a command line on standard input that runs Lisp calls and prints Lisp variables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace AutoCAD
{
    public static class Program
    {
        private static readonly Dictionary<string, MethodInfo> functions = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        public static void Main(string[] args)
        {
            foreach (Type type in Assembly.LoadFrom(args[0]).GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    LispFunctionAttribute attribute = method.GetCustomAttribute<LispFunctionAttribute>();
                    if (attribute != null)
                    {
                        functions[attribute.GlobalName] = method;
                    }
                }
            }
            Form window = new Form { Text = "AutoCAD" };
            // Lisp calls run on the window's thread, as in AutoCAD; this thread only reads the command line.
            window.Load += (sender, e) => new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    window.Invoke((Action)(() => Run(line.Trim())));
                }
                window.Invoke((Action)window.Close);
            }) { IsBackground = true }.Start();
            Application.Run(window);
        }

        private static void Run(string line)
        {
            if (line.StartsWith("!"))
            {
                Console.WriteLine(Format(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.GetLispSymbol(line.Substring(1))));
                return;
            }
            MatchCollection words = Regex.Matches(line.Trim('(', ')'), "\"[^\"]*\"|\\S+");
            MethodInfo method;
            if (words.Count == 0 || !functions.TryGetValue(words[0].Value, out method))
            {
                Console.WriteLine("; error: no function definition: " + line);
                return;
            }
            List<TypedValue> values = new List<TypedValue>();
            // AutoLISP evaluates each argument, but here only quoted text, numbers with a dot (as
            // Double) and other numbers (as Int32) are read, so a symbol or a nested list such as
            // "(g 1)" makes int.Parse throw.
            for (int i = 1; i < words.Count; i++)
            {
                string text = words[i].Value;
                values.Add(text.StartsWith("\"") ? new TypedValue((int)LispDataType.Text, text.Trim('"'))
                    : text.Contains(".") ? new TypedValue((int)LispDataType.Double, double.Parse(text, CultureInfo.InvariantCulture))
                    : new TypedValue((int)LispDataType.Int32, int.Parse(text)));
            }
            ResultBuffer resbuf = values.Count == 0 ? null : new ResultBuffer(values.ToArray());
            Console.WriteLine(Format(method.Invoke(null, new object[] { resbuf })));
        }

        private static string Format(object value)
        {
            object lisp = value is TypedValue ? ((TypedValue)value).Value : value;
            return lisp == null ? "nil" : lisp is string ? "\"" + lisp + "\"" : Convert.ToString(lisp, CultureInfo.InvariantCulture);
        }
    }
}
