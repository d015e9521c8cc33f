// Stand-in for AutoCAD's .NET API: only the members that the plug-in and the stand-in host call.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    public class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName)
        {
            GlobalName = globalName;
        }
        public string GlobalName { get; }
    }

    public enum LispDataType
    {
        Double,
        Int32,
        Text
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct TypedValue
    {
        /// <summary>
        /// The type code is dropped in this stub, unlike AutoCAD's TypedValue, which keeps it in
        /// its TypeCode property.
        /// </summary>
        public TypedValue(int typeCode, object value)
        {
            Value = value;
        }
        public object Value { get; }
    }

    public class ResultBuffer
    {
        private readonly TypedValue[] values;
        public ResultBuffer(params TypedValue[] values)
        {
            this.values = values;
        }
        public TypedValue[] AsArray()
        {
            return values;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        // Lisp symbols are case-insensitive.
        private readonly Dictionary<string, object> symbols = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public void SetLispSymbol(string name, object value)
        {
            symbols[name] = value;
        }
        public object GetLispSymbol(string name)
        {
            return symbols.ContainsKey(name) ? symbols[name] : null;
        }
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new Document();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        // A modal box would block every run here, so the message goes to the console.
        public static void ShowAlertDialog(string message)
        {
            Console.WriteLine(message);
        }
    }
}
