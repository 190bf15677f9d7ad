// 示例：在 stubs/ 的 Revit 替身上做 Revit 的那一部分（读插件清单 → 创建命令类 → 调用 Execute），仅此而已。
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    /// <summary>
    /// 用法：RevitHost.exe 布置板筋（或 线生区域、异形后浇带）
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // The add-in manifest beside the executable is searched for the AddIn whose Name
            // equals the first argument; First throws when none matches, and running with no
            // argument fails on args[0].
            XElement addIn = XDocument.Load(Path.Combine(dir, "galnoria.addin")).Root.Elements("AddIn")
                .First(a => (string)a.Element("Name") == args[0]);
            Assembly assembly = Assembly.LoadFrom(Path.Combine(dir, (string)addIn.Element("Assembly")));
            // CreateInstance gives null when the class name is not found in the assembly, and the
            // failure then shows only when Execute is called.
            IExternalCommand command = (IExternalCommand)assembly.CreateInstance((string)addIn.Element("FullClassName"));

            Document doc = new Document();
            UIDocument uidoc = new UIDocument(doc);
            // An active view is set before Execute because BGYIExternalCommand reads
            // UiDoc.ActiveView into CmdRvt.View.
            uidoc.ActiveView = new ViewPlan(doc);
            string message = "";
            // The message and element set are passed empty, and only the returned Result is
            // printed.
            Result result = command.Execute(new ExternalCommandData(new UIApplication(uidoc)), ref message, new ElementSet());
            Console.WriteLine(result);
        }
    }
}
