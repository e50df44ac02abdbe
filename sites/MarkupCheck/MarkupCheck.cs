// Compiles every markup file of an ASP.NET site (.aspx, .ascx, .master, .asmx, .ashx, .svc) through ASP.NET's
// own build (BuildManager), in an application domain over the site as XspLite (the web server) makes one.
// Usage: cd <site> && MONO_IOMAP=all mono bin/MarkupCheck.exe ./   (the site's bin/ must hold a copy of
// MarkupCheck.exe, from which ASP.NET loads the checker class). Prints "ok" or "FAIL" a file; the exit code
// is the number of files that failed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;

public sealed class MarkupChecker : MarshalByRefObject
{
    static readonly string[] extensions = { ".aspx", ".ascx", ".master", ".asmx", ".ashx", ".svc" };

    public override object InitializeLifetimeService() { return null; }

    public string[] CompileAll(string root)
    {
        var results = new List<string>();
        var files = Directory.GetFiles(root, "*", SearchOption.AllDirectories)
            .Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
            .Select(f => f.Substring(root.Length).TrimStart('/').Replace('\\', '/'))
            .Where(f => !f.StartsWith("bin/") && !f.StartsWith("obj/"))
            .OrderBy(f => f, StringComparer.Ordinal);
        foreach (var file in files)
        {
            string virtualPath = "~/" + file;
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest(file, "", TextWriter.Null));
            // The .ashx/.asmx parser reads the application instance's assembly location (a server sets it).
            HttpContext.Current.ApplicationInstance = new HttpApplication();
            try
            {
                Type type = BuildManager.GetCompiledType(virtualPath);
                string mismatch = type == null ? CheckServiceHost(Path.Combine(root, file)) : CheckControlFields(type);
                if (mismatch == null)
                    results.Add("ok   " + virtualPath + " -> " + (type == null ? "(no type)" : type.BaseType.FullName));
                else
                    results.Add("FAIL " + virtualPath + ": " + mismatch);
            }
            catch (Exception ex)
            {
                var compile = ex as HttpCompileException;
                string detail = ex.Message;
                if (compile != null && compile.Results != null)
                    detail = string.Join("; ", compile.Results.Errors.Cast<System.CodeDom.Compiler.CompilerError>().Where(e => !e.IsWarning).Select(e => Path.GetFileName(e.FileName) + "(" + e.Line + "): " + e.ErrorText));
                else if (ex.InnerException != null)
                    detail += " <- " + ex.GetBaseException().Message;
                results.Add("FAIL " + virtualPath + ": " + ex.GetType().Name + ": " + detail);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
        return results.ToArray();
    }

    // The code-behind's control fields (the program's own classes between the compiled markup class and
    // System.Web) must each be built by the markup (a __BuildControl method for the id), and the markup
    // must not declare a control field of its own under a code-behind field's name (another type).
    static string CheckControlFields(Type type)
    {
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
        var problems = new List<string>();
        var built = new HashSet<string>(type.GetMethods(flags | System.Reflection.BindingFlags.Static).Select(m => m.Name), StringComparer.Ordinal);
        var own = type.GetFields(flags).ToDictionary(f => f.Name, f => f.FieldType, StringComparer.Ordinal);
        for (Type t = type.BaseType; t != null && t.Assembly != typeof(System.Web.UI.Control).Assembly; t = t.BaseType)
        {
            foreach (var field in t.GetFields(flags))
            {
                if (field.IsPrivate || field.IsAssembly || !typeof(System.Web.UI.Control).IsAssignableFrom(field.FieldType))
                    continue;
                Type markupType;
                if (own.TryGetValue(field.Name, out markupType))
                    problems.Add(field.Name + " is " + markupType.FullName + " in the markup, " + field.FieldType.FullName + " in " + t.Name);
                else if (!built.Contains("__BuildControl" + field.Name) && !built.Contains("__BuildControl_" + field.Name))
                    problems.Add(field.Name + " (" + field.FieldType.Name + " in " + t.Name + ") has no control in the markup");
            }
        }
        return problems.Count == 0 ? null : string.Join("; ", problems);
    }

    // A .svc compiles to no type: its directive's Service must load and its Factory must be a WCF host factory.
    static string CheckServiceHost(string path)
    {
        if (!path.EndsWith(".svc", StringComparison.OrdinalIgnoreCase))
            return null;
        string text = File.ReadAllText(path);
        var problems = new List<string>();
        Type factoryBase = Type.GetType("System.ServiceModel.Activation.ServiceHostFactoryBase, System.ServiceModel, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", true);
        foreach (var attribute in new[] { "Service", "Factory" })
        {
            var match = System.Text.RegularExpressions.Regex.Match(text, "\\b" + attribute + "=\"([^\"]*)\"");
            if (!match.Success)
            {
                if (attribute == "Service") problems.Add("no Service");
                continue;
            }
            Type type = Type.GetType(match.Groups[1].Value, false);
            if (type == null)
                problems.Add(attribute + " " + match.Groups[1].Value + " does not load");
            else if (attribute == "Factory" && !factoryBase.IsAssignableFrom(type))
                problems.Add("Factory " + type.FullName + " is not a " + factoryBase.Name);
        }
        return problems.Count == 0 ? null : string.Join("; ", problems);
    }

    static int Main(string[] args)
    {
        string root = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
        if (!root.EndsWith("/")) root += "/";
        var checker = (MarkupChecker)ApplicationHost.CreateApplicationHost(typeof(MarkupChecker), "/", root);
        int failed = 0;
        foreach (var line in checker.CompileAll(root))
        {
            Console.WriteLine(line);
            if (line.StartsWith("FAIL")) failed++;
        }
        Console.WriteLine(failed + " failed");
        return failed;
    }
}
